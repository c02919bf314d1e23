/*
 * Stand-in for Windows' user32.dll under Mono on Linux (X11, XTest): only the functions that
 * DrasaVia and CommonHelper call. Window calls answer from the X server. Under Mono a control's
 * Handle is an X window whose parent (its "frame") carries the name; the frame is looked through.
 * GetDC and ReleaseDC are handed on to the gdi32 stand-in beside this library.
 * SendMessage(WM_COPYDATA) to a window that no code in this process has subclassed stands in for
 * the host program's window: it prints one line with the target handle and the text.
 */
#define _GNU_SOURCE
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>
#include <dlfcn.h>
#include <libgen.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define WM_GETTEXT 0x000D
#define WM_GETTEXTLENGTH 0x000E
#define WM_COPYDATA 0x004A
#define TB_GETBUTTONSIZE 0x0441
#define GWL_WNDPROC (-4)

typedef struct { int x, y; } POINT;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { intptr_t dwData; int cbData; char *lpData; } COPYDATASTRUCT;
typedef intptr_t (*WNDPROC)(Window hwnd, int msg, intptr_t wParam, intptr_t lParam);

static Display *display;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static Display *dpy(void)
{
    pthread_mutex_lock(&lock);
    if (!display)
        display = XOpenDisplay(NULL);
    pthread_mutex_unlock(&lock);
    return display;
}

/* ---- window tree ---- */

static int has_name(Window w)
{
    char *name = NULL;
    int ok = XFetchName(dpy(), w, &name) && name;
    if (name)
        XFree(name);
    return ok;
}

static Window parent_of(Window w)
{
    Window root = 0, parent = 0, *children = NULL;
    unsigned int n = 0;
    if (!w || !XQueryTree(dpy(), w, &root, &parent, &children, &n))
        return 0;
    if (children)
        XFree(children);
    return parent == root ? 0 : parent;
}

/* The unnamed window's parent whose only child it is: Mono's frame around a control. */
static Window frame_of(Window w)
{
    Window p = parent_of(w), root, parent, *children = NULL;
    unsigned int n = 0;
    if (!p || has_name(w) || !XQueryTree(dpy(), p, &root, &parent, &children, &n))
        return 0;
    if (children)
        XFree(children);
    return n == 1 ? p : 0;
}

/* The control's outer window: its frame where it has one. */
static Window outer_of(Window w)
{
    Window frame = frame_of(w);
    return frame ? frame : w;
}

/* Copies text (NULL: none) into buf as Windows does, cut to max - 1 characters; returns the
 * length copied, or the whole length when there is no buffer. */
static int copy_out(const char *text, char *buf, int max)
{
    int len = text ? (int)strlen(text) : 0;
    if (buf && max > 0) {
        len = len < max - 1 ? len : max - 1;
        if (len)
            memcpy(buf, text, len);
        buf[len] = 0;
    }
    return len;
}

static int text_of(Window w, char *buf, int max)
{
    char *name = NULL;
    int len;
    if (w && !(XFetchName(dpy(), w, &name) && name))
        XFetchName(dpy(), outer_of(w), &name);
    len = copy_out(name, buf, max);
    if (name)
        XFree(name);
    return len;
}

/* The control inside w when w is Mono's frame around it (a point on its border lands on the
 * frame), else w. */
static Window inner_of(Window w)
{
    Window root, parent, *children = NULL, inner = w;
    unsigned int n = 0;
    if (w && XQueryTree(dpy(), w, &root, &parent, &children, &n) && n == 1 && frame_of(children[0]) == w)
        inner = children[0];
    if (children)
        XFree(children);
    return inner;
}

Window WindowFromPoint(POINT pt)
{
    Display *d = dpy();
    Window root = DefaultRootWindow(d), w = root, child = 0;
    int x, y;
    while (XTranslateCoordinates(d, root, w, pt.x, pt.y, &x, &y, &child) && child)
        w = child;
    return w == root ? 0 : inner_of(w);
}

int GetWindowText(Window hwnd, char *buf, int max)
{
    return text_of(hwnd, buf, max);
}

int GetClassName(Window hwnd, char *buf, int max)
{
    XClassHint hint = { 0 };
    int len;
    if (!hwnd || !(XGetClassHint(dpy(), hwnd, &hint) || XGetClassHint(dpy(), outer_of(hwnd), &hint)))
        return copy_out(NULL, buf, max);
    len = copy_out(hint.res_class, buf, max);
    XFree(hint.res_name);
    XFree(hint.res_class);
    return len;
}

Window GetParent(Window hwnd)
{
    return parent_of(outer_of(hwnd));
}

int GetWindowRect(Window hwnd, RECT *rect)
{
    XWindowAttributes a;
    Window child;
    int x, y;
    if (!hwnd || !XGetWindowAttributes(dpy(), hwnd = outer_of(hwnd), &a))
        return 0;
    XTranslateCoordinates(dpy(), hwnd, DefaultRootWindow(dpy()), 0, 0, &x, &y, &child);
    rect->left = x;
    rect->top = y;
    rect->right = x + a.width;
    rect->bottom = y + a.height;
    return 1;
}

/* ---- window procedures ---- */

/* A window's own procedure is DefaultProc below; SetWindowLongPtrA keeps a new one per window. */
#define MAX_WINDOWS 256
static struct { Window hwnd; WNDPROC proc; } kept[MAX_WINDOWS];
static int kept_count;

static intptr_t DefaultProc(Window hwnd, int msg, intptr_t wParam, intptr_t lParam);

/* The window's kept procedure; with add, a new entry for a window that has none yet. */
static WNDPROC *kept_proc(Window hwnd, int add)
{
    for (int i = 0; i < kept_count; i++)
        if (kept[i].hwnd == hwnd)
            return &kept[i].proc;
    if (!add || kept_count == MAX_WINDOWS)
        return NULL;
    kept[kept_count].hwnd = hwnd;
    kept[kept_count].proc = DefaultProc;
    return &kept[kept_count++].proc;
}

static intptr_t DefaultProc(Window hwnd, int msg, intptr_t wParam, intptr_t lParam)
{
    XWindowAttributes a;
    switch (msg) {
    case WM_COPYDATA: {
        COPYDATASTRUCT *cds = (COPYDATASTRUCT *)lParam;
        printf("WM_COPYDATA to window %lu: %s\n", (unsigned long)hwnd, cds && cds->lpData ? cds->lpData : "");
        fflush(stdout);
        return 1;
    }
    case WM_GETTEXTLENGTH:
        return text_of(hwnd, NULL, 0);
    case WM_GETTEXT:
        return text_of(hwnd, (char *)lParam, (int)wParam);
    case TB_GETBUTTONSIZE:
        /* Square buttons as high as the toolbar: height in both words. */
        if (!hwnd || !XGetWindowAttributes(dpy(), hwnd, &a))
            return 0;
        return (a.height & 0xFFFF) | ((a.height & 0xFFFF) << 16);
    }
    return 0;
}

intptr_t SetWindowLongPtrA(Window hwnd, int index, intptr_t value)
{
    WNDPROC *proc, old;
    if (index != GWL_WNDPROC || !value || !(proc = kept_proc(hwnd, 1)))
        return 0;
    old = *proc;
    *proc = (WNDPROC)value;
    return (intptr_t)old;
}

intptr_t CallWindowProc(intptr_t windowProc, Window hwnd, int msg, intptr_t wParam, intptr_t lParam)
{
    return (windowProc ? (WNDPROC)windowProc : DefaultProc)(hwnd, msg, wParam, lParam);
}

intptr_t SendMessage(Window hwnd, int msg, intptr_t wParam, intptr_t lParam)
{
    WNDPROC *proc = kept_proc(hwnd, 0);
    return (proc ? *proc : DefaultProc)(hwnd, msg, wParam, lParam);
}

int ChangeWindowMessageFilter(unsigned int message, int action)
{
    return 1;
}

/* ---- keyboard, Windows' US layout ---- */

static const char *shifted = "~!@#$%^&*()_+{}|:\"<>?";
static const char *unshifted = "`1234567890-=[]\\;',./";
static const unsigned char oem_vk[] = { 0xC0, '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', 0xBD, 0xBB, 0xDB, 0xDD, 0xDC, 0xBA, 0xDE, 0xBC, 0xBE, 0xBF };

int VkKeyScan(unsigned int ch)
{
    const char *p;
    ch &= 0xFFFF;
    if (ch >= 'a' && ch <= 'z')
        return ch - 'a' + 'A';
    if (ch >= 'A' && ch <= 'Z')
        return 0x100 | ch;
    if (ch == ' ' || ch == '\r' || ch == '\t' || ch == '\b' || ch == 0x1B)
        return ch;
    if (ch == '\n')
        return 0x200 | '\r';
    if (ch && (p = strchr(unshifted, (int)ch)))
        return oem_vk[p - unshifted];
    if (ch && (p = strchr(shifted, (int)ch)))
        return 0x100 | oem_vk[p - shifted];
    return -1;
}

static KeySym keysym_of(unsigned char vk)
{
    const char *p;
    if ((vk >= 'A' && vk <= 'Z') || (vk >= '0' && vk <= '9'))
        return vk >= 'A' ? XK_a + (vk - 'A') : XK_0 + (vk - '0');
    switch (vk) {
    case 0x08: return XK_BackSpace;
    case 0x09: return XK_Tab;
    case 0x0D: return XK_Return;
    case 0x10: case 0xA0: return XK_Shift_L;
    case 0xA1: return XK_Shift_R;
    case 0x11: case 0xA2: return XK_Control_L;
    case 0x12: return XK_Alt_L;
    case 0x14: return XK_Caps_Lock;
    case 0x1B: return XK_Escape;
    case 0x20: return XK_space;
    case 0x25: return XK_Left;
    case 0x26: return XK_Up;
    case 0x27: return XK_Right;
    case 0x28: return XK_Down;
    case 0x2E: return XK_Delete;
    }
    if ((p = memchr(oem_vk, vk, sizeof oem_vk)) && vk > '9')
        return (KeySym)unshifted[p - (const char *)oem_vk];
    return NoSymbol;
}

int keybd_event(unsigned char bVk, unsigned char bScan, int dwFlags, int dwExtraInfo)
{
    Display *d = dpy();
    KeySym sym = keysym_of(bVk);
    KeyCode code = sym == NoSymbol || !d ? 0 : XKeysymToKeycode(d, sym);
    if (!code)
        return 0;
    pthread_mutex_lock(&lock);
    XTestFakeKeyEvent(d, code, (dwFlags & 0x2) ? False : True, CurrentTime);
    XFlush(d);
    pthread_mutex_unlock(&lock);
    return 1;
}

int GetKeyboardState(unsigned char *state)
{
    Display *d = dpy();
    char keys[32];
    memset(state, 0, 256);
    if (!d || !XQueryKeymap(d, keys))
        return 0;
    for (int vk = 1; vk < 256; vk++) {
        KeySym sym = keysym_of((unsigned char)vk);
        KeyCode code = sym == NoSymbol ? 0 : XKeysymToKeycode(d, sym);
        if (code && (keys[code / 8] & (1 << (code % 8))))
            state[vk] = 0x80;
    }
    return 1;
}

/* ---- device contexts: handed on to the gdi32 stand-in beside this library ---- */

static void *gdi32(const char *name)
{
    static void *lib;
    Dl_info info;
    char dir[4096], path[4200];
    if (!lib && dladdr((void *)gdi32, &info) && info.dli_fname) {
        snprintf(dir, sizeof dir, "%s", info.dli_fname);
        snprintf(path, sizeof path, "%s/libgdi32.so", dirname(dir));
        lib = dlopen(path, RTLD_LAZY);
    }
    return lib ? dlsym(lib, name) : NULL;
}

intptr_t GetDC(intptr_t hwnd)
{
    intptr_t (*get)(intptr_t) = gdi32("GetDC");
    return get ? get(hwnd) : 0;
}

int ReleaseDC(intptr_t hwnd, intptr_t hdc)
{
    int (*release)(intptr_t, intptr_t) = gdi32("ReleaseDC");
    return release ? release(hwnd, hdc) : 0;
}

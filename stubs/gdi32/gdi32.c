/*
 * Stand-in for Windows' gdi32.dll (and user32's GetDC/ReleaseDC, which the user32 stand-in hands
 * on to here) under Mono on Linux: only what GdiHelper calls. Under Mono, Graphics.FromHdc and
 * Region.GetHrgn pass libgdiplus objects, so a DC is a libgdiplus graphics of an X drawable and a
 * region handle is a libgdiplus region. PatBlt(PATINVERT) XORs the selected brush's colour into
 * the X drawable inside the DC's clip region, so drawing the same region twice restores it.
 */
#include <X11/Xlib.h>
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>

#define PATINVERT 0x005A0049U
#define MAX_DCS 16

typedef struct { int x, y, width, height; } GpRect;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { unsigned int color; } Brush;
typedef struct {
    void *graphics;   /* GpGraphics*: the HDC itself */
    Display *display;
    Drawable drawable;
    void *clip;       /* GpRegion* or NULL */
    Brush *brush;
} DC;

static DC dcs[MAX_DCS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static void *gdiplus;

static void *gdip(const char *name)
{
    if (!gdiplus)
        gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
    return gdiplus ? dlsym(gdiplus, name) : NULL;
}

static DC *find(intptr_t hdc)
{
    for (int i = 0; i < MAX_DCS; i++)
        if (hdc && dcs[i].graphics == (void *)hdc)
            return &dcs[i];
    return NULL;
}

intptr_t GetDC(intptr_t hwnd)
{
    int (*create)(Drawable, Display *, void **) = gdip("GdipCreateFromXDrawable_linux");
    Display *d = XOpenDisplay(NULL);
    DC *dc = NULL;
    if (!d || !create)
        return 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_DCS && !dc; i++)
        if (!dcs[i].graphics)
            dc = &dcs[i];
    if (dc) {
        dc->display = d;
        dc->drawable = hwnd ? (Drawable)hwnd : DefaultRootWindow(d);
        dc->clip = NULL;
        dc->brush = NULL;
        if (create(dc->drawable, d, &dc->graphics) != 0)
            dc->graphics = NULL;
    }
    pthread_mutex_unlock(&lock);
    if (!dc || !dc->graphics) {
        XCloseDisplay(d);
        return 0;
    }
    return (intptr_t)dc->graphics;
}

static void drop_clip(DC *dc)
{
    int (*delete_region)(void *) = gdip("GdipDeleteRegion");
    if (dc->clip)
        delete_region(dc->clip);
    dc->clip = NULL;
}

int ReleaseDC(intptr_t hwnd, intptr_t hdc)
{
    int (*delete_graphics)(void *) = gdip("GdipDeleteGraphics");
    DC *dc = find(hdc);
    if (!dc)
        return 0;
    drop_clip(dc);
    delete_graphics(dc->graphics);
    XCloseDisplay(dc->display);
    pthread_mutex_lock(&lock);
    dc->graphics = NULL;
    pthread_mutex_unlock(&lock);
    return 1;
}

int SelectClipRgn(intptr_t hdc, intptr_t hrgn)
{
    int (*clone)(void *, void **) = gdip("GdipCloneRegion");
    DC *dc = find(hdc);
    if (!dc)
        return 0;
    drop_clip(dc);
    if (hrgn && clone((void *)hrgn, &dc->clip) != 0)
        dc->clip = NULL;
    return hrgn ? 2 /* SIMPLEREGION */ : 1;
}

/* The clip region as rectangles; the whole drawable when there is none. */
static GpRect *scans(DC *dc, int *count)
{
    int (*matrix)(void **) = gdip("GdipCreateMatrix");
    int (*delete_matrix)(void *) = gdip("GdipDeleteMatrix");
    int (*scan_count)(void *, int *, void *) = gdip("GdipGetRegionScansCount");
    int (*scan_rects)(void *, GpRect *, int *, void *) = gdip("GdipGetRegionScansI");
    void *m = NULL;
    GpRect *rects;
    *count = 0;
    if (!dc->clip) {
        Window root;
        int x, y;
        unsigned int w, h, border, depth;
        XGetGeometry(dc->display, dc->drawable, &root, &x, &y, &w, &h, &border, &depth);
        rects = malloc(sizeof *rects);
        rects->x = rects->y = 0;
        rects->width = (int)w;
        rects->height = (int)h;
        *count = 1;
        return rects;
    }
    matrix(&m);
    scan_count(dc->clip, count, m);
    rects = calloc(*count > 0 ? *count : 1, sizeof *rects);
    scan_rects(dc->clip, rects, count, m);
    delete_matrix(m);
    return rects;
}

int GetClipBox(intptr_t hdc, RECT *rect)
{
    DC *dc = find(hdc);
    int count;
    GpRect *r;
    if (!dc)
        return 0;
    r = scans(dc, &count);
    rect->left = rect->top = rect->right = rect->bottom = 0;
    for (int i = 0; i < count; i++) {
        if (i == 0 || r[i].x < rect->left) rect->left = r[i].x;
        if (i == 0 || r[i].y < rect->top) rect->top = r[i].y;
        if (i == 0 || r[i].x + r[i].width > rect->right) rect->right = r[i].x + r[i].width;
        if (i == 0 || r[i].y + r[i].height > rect->bottom) rect->bottom = r[i].y + r[i].height;
    }
    free(r);
    return count ? (count == 1 ? 2 : 3) : 1;
}

intptr_t CreateSolidBrush(int color)
{
    Brush *b = malloc(sizeof *b);
    b->color = (unsigned int)color;
    return (intptr_t)b;
}

intptr_t SelectObject(intptr_t hdc, intptr_t object)
{
    DC *dc = find(hdc);
    Brush *old;
    if (!dc)
        return 0;
    old = dc->brush;
    dc->brush = (Brush *)object;
    return (intptr_t)old;
}

int PatBlt(intptr_t hdc, int x, int y, int width, int height, unsigned int rop)
{
    DC *dc = find(hdc);
    XGCValues values;
    GC gc;
    GpRect *r;
    int count;
    unsigned int c;
    if (!dc || rop != PATINVERT || !dc->brush)
        return 0;
    c = dc->brush->color; /* COLORREF 0x00BBGGRR to a TrueColor pixel 0xRRGGBB */
    values.foreground = ((c & 0xFF) << 16) | (c & 0xFF00) | ((c >> 16) & 0xFF);
    values.function = GXxor;
    values.subwindow_mode = IncludeInferiors;
    gc = XCreateGC(dc->display, dc->drawable, GCForeground | GCFunction | GCSubwindowMode, &values);
    r = scans(dc, &count);
    for (int i = 0; i < count; i++) {
        int left = r[i].x > x ? r[i].x : x, top = r[i].y > y ? r[i].y : y;
        int right = r[i].x + r[i].width < x + width ? r[i].x + r[i].width : x + width;
        int bottom = r[i].y + r[i].height < y + height ? r[i].y + r[i].height : y + height;
        if (right > left && bottom > top)
            XFillRectangle(dc->display, dc->drawable, gc, left, top, right - left, bottom - top);
    }
    free(r);
    XFreeGC(dc->display, gc);
    XSync(dc->display, False);
    return 1;
}

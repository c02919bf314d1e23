/*
 * Stand-in for the barcode scanner driver IspFaker.dll (a device that is not here).
 * The scanner is a text file named by the environment variable ISP_SCANNER_FILE: the device is
 * present while that file exists, and each line appended to it after ISPOpenDevice is one
 * scanned code. Each code is announced to the opened window with an X11 ClientMessage of type
 * _SWF_PostMessageAtom (WM_INPUT 0x00FF), which Mono hands to the window's WndProc;
 * ISPHandleMessage then passes the code to the callback as a UTF-16 string.
 */
#include <X11/Xlib.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define WM_INPUT 0x00FF
#define QUEUE 64
#define CODE_MAX 1024

typedef int (*HandleChar)(const uint16_t *str);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_t watcher;
static int watching;
static Window window;
static char queue[QUEUE][CODE_MAX];
static unsigned int tail;

static const char *scanner_file(void)
{
    return getenv("ISP_SCANNER_FILE");
}

unsigned char IsISPDevice(void)
{
    const char *path = scanner_file();
    return path && access(path, F_OK) == 0 ? 1 : 0;
}

static void announce(Display *d, const char *code, unsigned int id)
{
    XEvent ev;
    pthread_mutex_lock(&lock);
    snprintf(queue[id % QUEUE], CODE_MAX, "%s", code);
    tail = id + 1;
    pthread_mutex_unlock(&lock);

    memset(&ev, 0, sizeof ev);
    ev.xclient.type = ClientMessage;
    ev.xclient.window = window;
    ev.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
    ev.xclient.format = 32;
    ev.xclient.data.l[0] = (long)window;
    ev.xclient.data.l[1] = WM_INPUT;
    ev.xclient.data.l[2] = (long)id;
    ev.xclient.data.l[3] = 0;
    XSendEvent(d, window, False, 0, &ev);
    XFlush(d);
}

static void *watch(void *arg)
{
    Display *d = XOpenDisplay(NULL);
    FILE *f = fopen(scanner_file(), "r");
    char line[CODE_MAX];
    size_t used = 0;
    unsigned int id = tail;
    if (!d || !f) {
        if (d)
            XCloseDisplay(d);
        if (f)
            fclose(f);
        return NULL;
    }
    fseek(f, 0, SEEK_END);
    while (watching) {
        int c = fgetc(f);
        if (c == EOF) {
            clearerr(f);
            usleep(50000);
            continue;
        }
        if (c == '\r')
            continue;
        if (c != '\n') {
            if (used < CODE_MAX - 1)
                line[used++] = (char)c;
            continue;
        }
        line[used] = 0;
        if (used)
            announce(d, line, id++);
        used = 0;
    }
    fclose(f);
    XCloseDisplay(d);
    return NULL;
}

int ISPOpenDevice(intptr_t hWnd)
{
    if (!IsISPDevice() || !hWnd)
        return 0;
    if (watching)
        return 1;
    window = (Window)hWnd;
    watching = 1;
    if (pthread_create(&watcher, NULL, watch, NULL) != 0) {
        watching = 0;
        return 0;
    }
    return 1;
}

int ISPClose(void)
{
    if (!watching)
        return 1;
    watching = 0;
    pthread_join(watcher, NULL);
    return 1;
}

/* UTF-8 to UTF-16, without validation beyond the lead bytes. */
static void utf16(const char *s, uint16_t *out, size_t max)
{
    size_t n = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p && n + 2 < max) {
        uint32_t cp;
        if (*p < 0x80) cp = *p++;
        else if ((*p & 0xE0) == 0xC0 && p[1]) { cp = ((p[0] & 0x1F) << 6) | (p[1] & 0x3F); p += 2; }
        else if ((*p & 0xF0) == 0xE0 && p[1] && p[2]) { cp = ((p[0] & 0x0F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
        else if ((*p & 0xF8) == 0xF0 && p[1] && p[2] && p[3]) { cp = ((p[0] & 0x07) << 18) | ((p[1] & 0x3F) << 12) | ((p[2] & 0x3F) << 6) | (p[3] & 0x3F); p += 4; }
        else { cp = '?'; p++; }
        if (cp >= 0x10000) {
            cp -= 0x10000;
            out[n++] = (uint16_t)(0xD800 | (cp >> 10));
            out[n++] = (uint16_t)(0xDC00 | (cp & 0x3FF));
        } else {
            out[n++] = (uint16_t)cp;
        }
    }
    out[n] = 0;
}

int ISPHandleMessage(int message, intptr_t wParam, intptr_t lParam, HandleChar handleChar)
{
    uint16_t text[CODE_MAX];
    unsigned int id = (unsigned int)wParam;
    if (message != WM_INPUT || !handleChar)
        return 0;
    pthread_mutex_lock(&lock);
    if (tail - id > QUEUE || id >= tail) {
        pthread_mutex_unlock(&lock);
        return 0;
    }
    utf16(queue[id % QUEUE], text, CODE_MAX);
    pthread_mutex_unlock(&lock);
    return handleChar(text);
}

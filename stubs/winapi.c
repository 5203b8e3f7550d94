/*
 * Stand-in for the few Windows calls (user32.dll, Kernel32.dll) that the library imports,
 * for running it under Mono on Linux. It is not part of the library: src/ keeps its
 * DllImports, and Galnevio.WinFormsHelper.dll.config maps them here. Windows ignores both.
 *
 *   QueryPerformanceFrequency / QueryPerformanceCounter : CLOCK_MONOTONIC
 *   GetCursorPos                                        : XQueryPointer on the root window
 *   PostMessage(WM_LBUTTONDOWN)                         : XSendEvent of a button 1 click
 */
#include <stdint.h>
#include <time.h>
#include <X11/Xlib.h>

#define WM_LBUTTONDOWN 0x0201

typedef struct { int32_t x; int32_t y; } POINT;

int QueryPerformanceFrequency(int64_t *frequency)
{
    struct timespec res;
    if (clock_getres(CLOCK_MONOTONIC, &res) != 0 || (res.tv_sec == 0 && res.tv_nsec == 0))
        return 0;
    *frequency = 1000000000LL / ((int64_t)res.tv_sec * 1000000000LL + res.tv_nsec);
    return 1;
}

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec now, res;
    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0 || clock_getres(CLOCK_MONOTONIC, &res) != 0)
        return 0;
    *count = ((int64_t)now.tv_sec * 1000000000LL + now.tv_nsec)
             / ((int64_t)res.tv_sec * 1000000000LL + res.tv_nsec);
    return 1;
}

static Display *display(void)
{
    static Display *dpy = NULL;
    if (dpy == NULL)
        dpy = XOpenDisplay(NULL);
    return dpy;
}

int GetCursorPos(POINT *point)
{
    Display *dpy = display();
    Window root, child;
    int rootX, rootY, winX, winY;
    unsigned int mask;
    if (dpy == NULL)
        return 0;
    if (!XQueryPointer(dpy, DefaultRootWindow(dpy), &root, &child, &rootX, &rootY, &winX, &winY, &mask))
        return 0;
    point->x = rootX;
    point->y = rootY;
    return 1;
}

static int sendButton(Display *dpy, Window window, int type, int x, int y)
{
    XEvent ev = {0};
    ev.xbutton.type = type;
    ev.xbutton.display = dpy;
    ev.xbutton.window = window;
    ev.xbutton.root = DefaultRootWindow(dpy);
    ev.xbutton.time = CurrentTime;
    ev.xbutton.x = x;
    ev.xbutton.y = y;
    ev.xbutton.button = Button1;
    ev.xbutton.state = type == ButtonRelease ? Button1Mask : 0;
    ev.xbutton.same_screen = True;
    return XSendEvent(dpy, window, True, type == ButtonPress ? ButtonPressMask : ButtonReleaseMask, &ev);
}

int PostMessage(void *hWnd, int msg, int wParam, int lParam)
{
    Display *dpy = display();
    Window window = (Window)(uintptr_t)hWnd;
    int x = lParam & 0xFFFF;
    int y = (lParam >> 16) & 0xFFFF;
    (void)wParam;
    if (msg != WM_LBUTTONDOWN || dpy == NULL)
        return 0;
    if (!sendButton(dpy, window, ButtonPress, x, y) || !sendButton(dpy, window, ButtonRelease, x, y))
        return 0;
    XFlush(dpy);
    return 1;
}

/* Stand-in for user32.dll's GetWindowText: the title of the X11 window whose id is the handle
   (or of its nearest named ancestor: a WinForms Form's Handle under Mono is the client window
   inside the titled top-level window). Marshalled with CharSet.Unicode, so the buffer is UTF-16. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>

static int ignore_error(Display *d, XErrorEvent *e) { return 0; }

static char *window_name(Display *d, Window w)
{
    Atom type, utf8 = XInternAtom(d, "UTF8_STRING", False);
    int format; unsigned long n, after; unsigned char *data = NULL; char *name = NULL;
    if (XGetWindowProperty(d, w, XInternAtom(d, "_NET_WM_NAME", False), 0, 4096, False, utf8,
                           &type, &format, &n, &after, &data) == Success && data && type == utf8) {
        name = strdup((char *)data);
    } else {
        char *latin1 = NULL;
        if (XFetchName(d, w, &latin1) && latin1) { /* Latin-1 bytes: expand to UTF-8 */
            name = malloc(strlen(latin1) * 2 + 1); char *o = name;
            for (unsigned char *c = (unsigned char *)latin1; *c; c++)
                if (*c < 0x80) *o++ = *c; else { *o++ = 0xC0 | (*c >> 6); *o++ = 0x80 | (*c & 0x3F); }
            *o = 0; XFree(latin1);
        }
    }
    if (data) XFree(data);
    return name;
}

int GetWindowText(void *hwnd, uint16_t *text, int count)
{
    if (count <= 0 || !text) return 0;
    text[0] = 0;
    Display *d = XOpenDisplay(NULL);
    if (!d) return 0;
    XErrorHandler old = XSetErrorHandler(ignore_error);
    Window w = (Window)(uintptr_t)hwnd, root, parent, *children;
    unsigned int nchildren;
    char *name = NULL;
    while (w && !(name = window_name(d, w)) && XQueryTree(d, w, &root, &parent, &children, &nchildren)) {
        if (children) XFree(children);
        w = parent == root ? 0 : parent;
    }
    XSync(d, False);
    XSetErrorHandler(old);
    XCloseDisplay(d);
    int len = 0;
    for (unsigned char *s = (unsigned char *)name; s && *s && len < count - 1; ) { /* UTF-8 to UTF-16 */
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more ? 0x3F >> more : 0x7F;
        while (more-- && (*s & 0xC0) == 0x80) c = (c << 6) | (*s++ & 0x3F);
        if (c >= 0x10000) {
            if (len + 2 > count - 1) break;
            c -= 0x10000; text[len++] = 0xD800 | (c >> 10); text[len++] = 0xDC00 | (c & 0x3FF);
        } else text[len++] = (uint16_t)c;
    }
    text[len] = 0;
    free(name);
    return len;
}

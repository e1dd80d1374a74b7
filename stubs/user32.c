/* Stand-in for user32.dll's SetParent on X11, where Mono's window handles are X window ids. */
#include <X11/Xlib.h>

static int failed;

static int OnError(Display *display, XErrorEvent *error) {
    failed = 1;
    return 0;
}

Window SetParent(Window child, Window newParent) {
    Display *display = XOpenDisplay(NULL);
    Window root, parent = 0, *children;
    unsigned int count;
    XWindowAttributes attributes;
    if (display == NULL) {
        return 0;
    }
    XErrorHandler previous = XSetErrorHandler(OnError);
    failed = 0;
    // Mono's form handle is a client window inside the form's top window: move that one.
    while (XQueryTree(display, child, &root, &parent, &children, &count)) {
        XFree(children);
        if (parent == root) {
            break;
        }
        child = parent;
    }
    if (!failed && XGetWindowAttributes(display, child, &attributes)) {
        XReparentWindow(display, child, newParent ? newParent : root, attributes.x, attributes.y);
        XSync(display, False);
    }
    XSetErrorHandler(previous);
    XCloseDisplay(display);
    return failed ? 0 : parent;
}

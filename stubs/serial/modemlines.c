/*
 * Stands in for the modem control lines (DTR, RTS, ...) of a real serial display's port.
 * A pty (socat) has none, so Mono's SerialPort.Open, which sets DTR/RTS, fails with
 * "Inappropriate ioctl for device". Loaded with LD_PRELOAD, this answers only
 * TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC with success where the device says ENOTTY
 * (TIOCMGET reports no lines set); every other ioctl passes through unchanged.
 * Build: gcc -shared -fPIC -o modemlines.so modemlines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result, saved = errno;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);

    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = saved;
        return 0;
    }
    return result;
}

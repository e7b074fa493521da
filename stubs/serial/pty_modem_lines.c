/*
 * Stand-in for a serial device's modem-control lines, for tests and examples on a socat
 * pseudo-terminal pair. A pty has no modem lines, so ioctl TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC
 * fails with ENOTTY and Mono's SerialPort.Open gives up. Loaded with LD_PRELOAD, this ioctl
 * answers those four requests with success (no line set) where the real call fails with ENOTTY,
 * and passes every other call through unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    if (real_ioctl == NULL)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg != NULL)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}

/* Stand-in helper for the serial line: Mono's SerialPort.Open sets DTR/RTS through modem-control
 * ioctls that a pty refuses (ENOTTY). This LD_PRELOAD library wraps ioctl: when the real call fails
 * with ENOTTY for TIOCMBIS, TIOCMBIC, TIOCMSET or TIOCMGET it returns 0 (TIOCMGET reports no line
 * set); every other call passes through unchanged.
 * gcc -shared -fPIC -o ttyshim.so ttyshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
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
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY
        && (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET || request == TIOCMGET))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = 0;
        return 0;
    }
    return result;
}

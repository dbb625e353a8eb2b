/* Stand-in for a serial port's modem lines, for the sandbox (see README).
 * LD_PRELOAD library: Mono's SerialPort sets DTR and RTS when it opens a port, and a
 * pseudo-terminal answers those modem-line ioctls with ENOTTY. Where the kernel answers so,
 * TIOCMBIS, TIOCMBIC, TIOCMSET and TIOCMGET succeed (TIOCMGET reports no line set).
 * Every other call goes to the real ioctl. */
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
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET || request == TIOCMGET)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}

/* Stand-in help for the serial reader (a socat pty pair): Mono's SerialPort sets the modem lines
 * (RTS/DTR) with ioctls that a pty refuses with ENOTTY. Preloaded with LD_PRELOAD, this library
 * answers those four ioctls with success instead, so a pty opens as a serial port.
 * Build: gcc -shared -fPIC -o stubs/serial/modemshim.so stubs/serial/modemshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int r = real(fd, request, arg);
    if (r < 0 && errno == ENOTTY &&
        (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMGET || request == TIOCMSET))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return r;
}

/*
 * ptyshim.c - LD_PRELOAD helper that lets Mono's System.IO.Ports.SerialPort open a
 * pseudo-terminal (for example one end of a socat pty pair).
 *
 * Mono's SerialPort.Open() always sets the DTR modem line; a pseudo-terminal has no
 * modem lines, so the ioctl fails with ENOTTY and Open() throws
 * "IOException: Inappropriate ioctl for device". This wrapper forwards every ioctl to
 * the real one and, only when a modem-line ioctl (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC)
 * fails with ENOTTY, reports success instead (TIOCMGET answers DSR|CTS|CD).
 *
 * Build:  gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl
 * Use:    LD_PRELOAD=/full/path/ptyshim.so mono Program.exe ...
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
static int (*real_ioctl)(int, unsigned long, ...);
int ioctl(int fd, unsigned long req, ...) {
  va_list ap; va_start(ap, req); void *arg = va_arg(ap, void *); va_end(ap);
  if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
  int r = real_ioctl(fd, req, arg);
  if (r == -1 && errno == ENOTTY && (req == TIOCMGET || req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC)) {
    if (req == TIOCMGET && arg) *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
    errno = 0; return 0; }
  return r; }

/* Stand-in for coredll.dll, the Windows CE system library, which Mono loads as libcoredll.so for
 * DllImport("coredll.dll"). It holds only the entry points the program calls: the serial port
 * calls, over POSIX open/read/write and termios, and SystemIdleTimerReset. A port name such as
 * "COM1:" opens the file of that name in the working directory; the sonde stand-in makes it a
 * symlink to its pseudo-terminal. A failing call sets errno to the Win32 error code, which Mono
 * hands to Marshal.GetLastWin32Error for imports declared with SetLastError. */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

typedef int BOOL;
typedef uint32_t DWORD;

typedef struct {
    DWORD DCBlength, BaudRate;
    DWORD fBinary : 1, fParity : 1, fOutxCtsFlow : 1, fOutxDsrFlow : 1, fDtrControl : 2,
        fDsrSensitivity : 1, fTXContinueOnXoff : 1, fOutX : 1, fInX : 1, fErrorChar : 1,
        fNull : 1, fRtsControl : 2, fAbortOnError : 1, fDummy2 : 17;
    uint16_t wReserved, XonLim, XoffLim;
    uint8_t ByteSize, Parity, StopBits;
    char XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

typedef struct {
    DWORD ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant,
        WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant;
} COMMTIMEOUTS;

static const struct { DWORD rate; speed_t speed; } rates[] = {
    {110, B110}, {300, B300}, {600, B600}, {1200, B1200}, {2400, B2400}, {4800, B4800},
    {9600, B9600}, {19200, B19200}, {38400, B38400}, {57600, B57600}, {115200, B115200}};
static const tcflag_t sizes[] = {CS5, CS6, CS7, CS8};
/* Parity none, odd, even, mark, space; mark and space need CMSPAR. */
static const tcflag_t parities[] = {0, PARENB | PARODD, PARENB, PARENB | PARODD | CMSPAR, PARENB | CMSPAR};

/* Maps errno to the Win32 error code and returns FALSE. */
static BOOL fail(void)
{
    switch (errno) {
    case ENOENT: case ENOTDIR: errno = 2; break;         /* ERROR_FILE_NOT_FOUND */
    case EACCES: case EPERM: case EBUSY: errno = 5; break; /* ERROR_ACCESS_DENIED */
    case EBADF: errno = 6; break;                        /* ERROR_INVALID_HANDLE */
    case EINVAL: case ENOTTY: errno = 87; break;         /* ERROR_INVALID_PARAMETER */
    case ENAMETOOLONG: errno = 123; break;               /* ERROR_INVALID_NAME */
    default: errno = 31;                                 /* ERROR_GEN_FAILURE */
    }
    return 0;
}

/* Opens in raw mode (no echo, no CR/LF translation); the name comes as UTF-16 and is taken as
 * ASCII. Access, sharing and creation arguments are not looked at. */
intptr_t CreateFileW(const uint16_t *name, DWORD access, DWORD share, void *security,
                     DWORD creation, DWORD flags, intptr_t templ)
{
    char path[256];
    struct termios t;
    size_t i;
    int fd;
    for (i = 0; name[i] && i < sizeof path - 1; i++)
        path[i] = (char)name[i];
    path[i] = 0;
    if (name[i]) {
        errno = ENAMETOOLONG;
        return fail(), -1;
    }
    if ((fd = open(path, O_RDWR | O_NOCTTY)) < 0)
        return fail(), -1;
    if (isatty(fd) && tcgetattr(fd, &t) == 0) {
        cfmakeraw(&t);
        t.c_cflag |= CLOCAL | CREAD;
        t.c_cc[VMIN] = 0;
        t.c_cc[VTIME] = 0;
        tcsetattr(fd, TCSANOW, &t);
    }
    return fd;
}

BOOL CloseHandle(intptr_t h)
{
    return close((int)h) == 0 || fail();
}

/* Reports what the line's termios holds: rate, framing, binary mode and nothing else. */
BOOL GetCommState(intptr_t h, DCB *dcb)
{
    struct termios t;
    unsigned i;
    if (tcgetattr((int)h, &t) != 0)
        return fail();
    *dcb = (DCB){.DCBlength = sizeof(DCB), .fBinary = 1, .StopBits = (t.c_cflag & CSTOPB) ? 2 : 0};
    for (i = 0; i < sizeof rates / sizeof rates[0]; i++)
        if (rates[i].speed == cfgetospeed(&t))
            dcb->BaudRate = rates[i].rate;
    for (i = 0; i < 4; i++)
        if (sizes[i] == (t.c_cflag & CSIZE))
            dcb->ByteSize = 5 + i;
    for (i = 0; i < 5; i++)
        if (parities[i] == (t.c_cflag & (PARENB | PARODD | CMSPAR)))
            dcb->Parity = i;
    dcb->fParity = dcb->Parity != 0;
    return 1;
}

/* Applies rate, byte size, parity and stop bits (1.5 is sent as 2); flow control is left off. */
BOOL SetCommState(intptr_t h, const DCB *dcb)
{
    struct termios t;
    unsigned i;
    if (tcgetattr((int)h, &t) != 0)
        return fail();
    for (i = 0; i < sizeof rates / sizeof rates[0] && rates[i].rate != dcb->BaudRate; i++)
        ;
    if (i == sizeof rates / sizeof rates[0] || dcb->ByteSize < 5 || dcb->ByteSize > 8 || dcb->Parity > 4 ||
        dcb->StopBits > 2) {
        errno = EINVAL;
        return fail();
    }
    cfsetspeed(&t, rates[i].speed);
    t.c_cflag = (t.c_cflag & ~(CSIZE | PARENB | PARODD | CMSPAR | CSTOPB)) | sizes[dcb->ByteSize - 5] |
                parities[dcb->Parity] | (dcb->StopBits ? CSTOPB : 0);
    return tcsetattr((int)h, TCSANOW, &t) == 0 || fail();
}

/* Reads wait at most ReadTotalTimeoutConstant (in tenths of a second, up to 25.5 s); with it 0,
 * as for ReadIntervalTimeout MAXDWORD and no totals, they return at once with what is buffered.
 * Writes are not timed: they block until the line takes the bytes. */
BOOL SetCommTimeouts(intptr_t h, const COMMTIMEOUTS *timeouts)
{
    struct termios t;
    DWORD tenths = (timeouts->ReadTotalTimeoutConstant + 99) / 100;
    if (tcgetattr((int)h, &t) != 0)
        return fail();
    t.c_cc[VMIN] = 0;
    t.c_cc[VTIME] = tenths > 255 ? 255 : tenths;
    return tcsetattr((int)h, TCSANOW, &t) == 0 || fail();
}

BOOL SetCommBreak(intptr_t h)
{
    return ioctl((int)h, TIOCSBRK) == 0 || fail();
}

BOOL ClearCommBreak(intptr_t h)
{
    return ioctl((int)h, TIOCCBRK) == 0 || fail();
}

BOOL ReadFile(intptr_t h, void *buffer, DWORD count, DWORD *read_count, void *overlapped)
{
    ssize_t n = read((int)h, buffer, count);
    *read_count = n > 0 ? (DWORD)n : 0;
    return n >= 0 || fail();
}

BOOL WriteFile(intptr_t h, const void *buffer, DWORD count, DWORD *written, void *overlapped)
{
    ssize_t n = write((int)h, buffer, count);
    *written = n > 0 ? (DWORD)n : 0;
    return n >= 0 || fail();
}

/* Resets the handheld's idle timer, which keeps it from suspending; there is none here. */
void SystemIdleTimerReset(void)
{
}

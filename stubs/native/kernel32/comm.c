/* Stands in for the Windows serial port calls of kernel32 (CreateFileW on a COM port, SetCommState,
 * SetCommTimeouts, PurgeComm, EscapeCommFunction, ReadFile, WriteFile, CloseHandle), as the probe
 * library's TORLANOR.Serial.CommAPI declares them, on the POSIX terminal calls.
 * Port names: THERMAPALM_SERIAL_PORTS maps COM names to devices, e.g.
 * "COM1=/dev/pts/5;COM2=/dev/ttyUSB0" (names without case, a trailing ':' or a leading "\\.\"
 * ignored); a name that starts with '/' is opened as it is.
 * Timeouts follow COMMTIMEOUTS: a read ends after ReadIntervalTimeout between bytes, or after
 * ReadTotalTimeoutMultiplier per byte plus ReadTotalTimeoutConstant, with what has come so far.
 * Modem lines: RTS and DTR are set with TIOCMBIS/TIOCMBIC. A pseudo-terminal has no modem lines,
 * so there the line states (TIOCM_RTS, TIOCM_DTR bits) are kept in the pty's unused ws_xpixel
 * field, which the other end reads with TIOCGWINSZ (the serial probe simulator does). */
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>
#include <sys/ioctl.h>

typedef struct {
    uint32_t DCBlength, BaudRate, Flags;
    uint16_t wReserved, XonLim, XoffLim;
    uint8_t ByteSize, Parity, StopBits;
    char XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

typedef struct {
    uint32_t ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant;
    uint32_t WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant;
} COMMTIMEOUTS;

#define MAXPORTS 32
static struct { int fd; COMMTIMEOUTS to; } ports[MAXPORTS];
static int nports;

/* The timeouts kept for an open port (a free slot taken when add is set); NULL when none. */
static COMMTIMEOUTS *timeouts_of(int fd, int add)
{
    int i;
    for (i = 0; i < nports; i++)
        if (ports[i].fd == fd)
            return &ports[i].to;
    for (i = 0; add && i < MAXPORTS; i++)
        if (i == nports || ports[i].fd < 0) {
            memset(&ports[i].to, 0, sizeof ports[i].to);
            ports[i].fd = fd;
            if (i == nports)
                nports++;
            return &ports[i].to;
        }
    return NULL;
}

/* The device for a port name, looked up in THERMAPALM_SERIAL_PORTS; NULL when not named. */
static char *device_of(const uint16_t *wname, char *buf, size_t size)
{
    char name[64];
    size_t n = 0, len;
    const char *map = getenv("THERMAPALM_SERIAL_PORTS"), *p;
    while (wname[n] && n < sizeof name - 1) {
        name[n] = wname[n] < 128 ? (char)wname[n] : '?';
        n++;
    }
    name[n] = 0;
    if (name[0] == '/') {
        strncpy(buf, name, size - 1);
        buf[size - 1] = 0;
        return buf;
    }
    p = name;
    if (strncmp(p, "\\\\.\\", 4) == 0)
        p += 4;
    len = strlen(p);
    if (len && p[len - 1] == ':')
        len--;
    while (map && *map) {
        const char *eq = strchr(map, '='), *end = map + strcspn(map, ";,");
        if (eq && eq < end && (size_t)(eq - map) == len && strncasecmp(map, p, len) == 0) {
            n = (size_t)(end - eq - 1) < size - 1 ? (size_t)(end - eq - 1) : size - 1;
            memcpy(buf, eq + 1, n);
            buf[n] = 0;
            return buf;
        }
        map = *end ? end + 1 : end;
    }
    return NULL;
}

intptr_t CreateFileW(const uint16_t *name, uint32_t access, uint32_t share, void *sec, uint32_t creation,
                     uint32_t flags, void *tmpl)
{
    char dev[256];
    int fd;
    (void)access; (void)share; (void)sec; (void)creation; (void)flags; (void)tmpl;
    if (!device_of(name, dev, sizeof dev)) {
        errno = ENOENT;
        return -1;
    }
    fd = open(dev, O_RDWR | O_NOCTTY);
    if (fd < 0)
        return -1;
    timeouts_of(fd, 1);
    return fd;
}

int CloseHandle(intptr_t h)
{
    int i;
    for (i = 0; i < nports; i++)
        if (ports[i].fd == (int)h)
            ports[i].fd = -1;
    return close((int)h) == 0;
}

/* Raises or drops a modem line; on a pty (no modem lines) the state goes to ws_xpixel. */
static int set_line(int fd, int bit, int on)
{
    struct winsize ws;
    if (ioctl(fd, on ? TIOCMBIS : TIOCMBIC, &bit) == 0)
        return 1;
    if (ioctl(fd, TIOCGWINSZ, &ws) != 0)
        return 0;
    ws.ws_xpixel = on ? (ws.ws_xpixel | bit) : (ws.ws_xpixel & ~bit);
    return ioctl(fd, TIOCSWINSZ, &ws) == 0;
}

static speed_t speed_of(uint32_t baud)
{
    switch (baud) {
    case 110: return B110;
    case 300: return B300;
    case 600: return B600;
    case 1200: return B1200;
    case 2400: return B2400;
    case 4800: return B4800;
    case 19200: return B19200;
    case 38400: return B38400;
    case 57600: return B57600;
    case 115200: return B115200;
    default: return B9600;
    }
}

int SetCommState(intptr_t h, const DCB *dcb)
{
    struct termios t;
    int fd = (int)h;
    uint32_t dtr = (dcb->Flags >> 4) & 3, rts = (dcb->Flags >> 12) & 3;
    if (tcgetattr(fd, &t) != 0)
        return 0;
    cfmakeraw(&t);
    cfsetispeed(&t, speed_of(dcb->BaudRate));
    cfsetospeed(&t, speed_of(dcb->BaudRate));
    t.c_cflag &= ~(CSIZE | PARENB | PARODD | CMSPAR | CSTOPB | CRTSCTS);
    t.c_cflag |= CLOCAL | CREAD;
    t.c_cflag |= dcb->ByteSize == 5 ? CS5 : dcb->ByteSize == 6 ? CS6 : dcb->ByteSize == 7 ? CS7 : CS8;
    if (dcb->Parity)   /* 1 odd, 2 even, 3 mark, 4 space */
        t.c_cflag |= PARENB | (dcb->Parity == 1 || dcb->Parity == 3 ? PARODD : 0) | (dcb->Parity >= 3 ? CMSPAR : 0);
    if (dcb->StopBits)
        t.c_cflag |= CSTOPB;
    if ((dcb->Flags >> 2) & 1)
        t.c_cflag |= CRTSCTS;
    if ((dcb->Flags >> 8) & 1)
        t.c_iflag |= IXON;
    if ((dcb->Flags >> 9) & 1)
        t.c_iflag |= IXOFF;
    t.c_cc[VMIN] = 0;
    t.c_cc[VTIME] = 0;
    if (tcsetattr(fd, TCSANOW, &t) != 0)
        return 0;
    if (dtr < 2)
        set_line(fd, TIOCM_DTR, dtr == 1);
    if (rts < 2)
        set_line(fd, TIOCM_RTS, rts == 1);
    return 1;
}

int SetCommTimeouts(intptr_t h, const COMMTIMEOUTS *to)
{
    COMMTIMEOUTS *mine = timeouts_of((int)h, 1);
    if (!mine)
        return 0;
    *mine = *to;
    return 1;
}

int PurgeComm(intptr_t h, uint32_t flags)
{
    if (flags & 4)
        tcflush((int)h, TCOFLUSH);
    if (flags & 8)
        tcflush((int)h, TCIFLUSH);
    return 1;
}

int EscapeCommFunction(intptr_t h, uint32_t func)
{
    switch (func) {
    case 3: return set_line((int)h, TIOCM_RTS, 1);   /* SETRTS */
    case 4: return set_line((int)h, TIOCM_RTS, 0);   /* CLRRTS */
    case 5: return set_line((int)h, TIOCM_DTR, 1);   /* SETDTR */
    case 6: return set_line((int)h, TIOCM_DTR, 0);   /* CLRDTR */
    case 8: return ioctl((int)h, TIOCSBRK) == 0;     /* SETBREAK */
    case 9: return ioctl((int)h, TIOCCBRK) == 0;     /* CLRBREAK */
    }
    return 0;
}

int WriteFile(intptr_t h, const uint8_t *buf, uint32_t count, int32_t *written, void *overlapped)
{
    uint32_t done = 0;
    (void)overlapped;
    while (done < count) {
        ssize_t n = write((int)h, buf + done, count - done);
        if (n < 0 && errno == EINTR)
            continue;
        if (n < 0)
            break;
        done += (uint32_t)n;
    }
    if (written)
        *written = (int32_t)done;
    return done == count;
}

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000LL + ts.tv_nsec / 1000000;
}

int ReadFile(intptr_t h, uint8_t *buf, uint32_t count, int32_t *read_count, void *overlapped)
{
    COMMTIMEOUTS none = {0, 0, 0, 0, 0}, *to = timeouts_of((int)h, 0);
    uint32_t done = 0;
    long long total, deadline;
    (void)overlapped;
    if (!to)
        to = &none;
    total = (long long)to->ReadTotalTimeoutMultiplier * count + to->ReadTotalTimeoutConstant;
    deadline = now_ms() + total;
    while (done < count) {
        struct pollfd p = {(int)h, POLLIN, 0};
        long long wait = total ? deadline - now_ms() : -1;
        ssize_t n;
        if (to->ReadIntervalTimeout == 0xFFFFFFFF && !total)
            wait = 0;                                   /* return at once with what is there */
        else if (done && to->ReadIntervalTimeout && (wait < 0 || wait > to->ReadIntervalTimeout))
            wait = to->ReadIntervalTimeout;
        if (total && wait < 0)
            break;
        n = poll(&p, 1, (int)wait);
        if (n < 0 && errno == EINTR)
            continue;
        if (n <= 0 || !(p.revents & POLLIN))
            break;
        n = read((int)h, buf + done, count - done);
        if (n < 0 && errno == EINTR)
            continue;
        if (n <= 0)
            break;
        done += (uint32_t)n;
    }
    if (read_count)
        *read_count = (int32_t)done;
    return 1;
}

/*
 * Stand-in for the kernel32.dll (Windows) calls of 003's PipeServer/PipeBase:
 * named pipes with overlapped I/O, events and handles.
 *
 * - A named pipe "\\.\pipe\NAME" is a Unix-domain socket file NAME in the temp folder
 *   ($TMPDIR or /tmp), so that `nc -U /tmp/NAME` stands in for the port monitor.
 * - ConnectNamedPipe, and a ReadFile that finds no data yet, return FALSE with
 *   ERROR_IO_PENDING; the OVERLAPPED's event is signalled when the client connects or
 *   data arrives. That is checked when the event is waited for (WaitForSingleObject),
 *   so no thread of this library touches the caller's memory.
 * - As on Windows, a client that connected before ConnectNamedPipe is connected at once:
 *   FALSE with ERROR_PIPE_CONNECTED, and the OVERLAPPED's event is not signalled.
 * - GetOverlappedResult gives the byte count, and FALSE once the client has gone.
 * - Handles are small positive numbers; INVALID_HANDLE_VALUE is -1.
 * Errors are given as errno, which Mono hands to Marshal.GetLastWin32Error.
 */
#include <errno.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <time.h>
#include <unistd.h>

#define ERROR_INVALID_HANDLE     6
#define ERROR_BROKEN_PIPE        109
#define ERROR_INVALID_NAME       123
#define ERROR_PIPE_CONNECTED     535
#define ERROR_PIPE_NOT_CONNECTED 233
#define ERROR_IO_INCOMPLETE      996
#define ERROR_IO_PENDING         997
#define WAIT_OBJECT_0            0u
#define WAIT_TIMEOUT             0x102u
#define INFINITE                 0xFFFFFFFFu
#define MAX_HANDLES              4096

typedef struct {            /* the Windows OVERLAPPED layout */
    uintptr_t Internal;
    uintptr_t InternalHigh;
    uint32_t  Offset;
    uint32_t  OffsetHigh;
    intptr_t  hEvent;
} OVERLAPPED;

enum { H_EVENT = 1, H_PIPE = 2 };
enum { OP_NONE = 0, OP_CONNECT, OP_READ };

typedef struct {
    int type;
    /* event */
    int manual_reset, signaled;
    intptr_t pending_pipe;  /* the pipe whose connect or read signals this event */
    /* pipe */
    int listen_fd, client_fd;
    int op;                 /* the pending overlapped operation */
    void *read_buf;
    uint32_t read_len;
    char path[sizeof(((struct sockaddr_un *)0)->sun_path)];
} HANDLE_ENTRY;

static HANDLE_ENTRY *g_handles[MAX_HANDLES];
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;

static intptr_t new_handle(HANDLE_ENTRY *e)
{
    pthread_mutex_lock(&g_lock);
    for (int i = 1; i < MAX_HANDLES; i++) {
        if (g_handles[i] == NULL) {
            g_handles[i] = e;
            pthread_mutex_unlock(&g_lock);
            return i;
        }
    }
    pthread_mutex_unlock(&g_lock);
    free(e);
    return -1;
}

static HANDLE_ENTRY *get(intptr_t h, int type)
{
    if (h <= 0 || h >= MAX_HANDLES || g_handles[h] == NULL || g_handles[h]->type != type) {
        errno = ERROR_INVALID_HANDLE;
        return NULL;
    }
    return g_handles[h];
}

static void close_client(HANDLE_ENTRY *p)
{
    if (p->client_fd >= 0)
        close(p->client_fd);
    p->client_fd = -1;
    p->op = OP_NONE;
}

intptr_t CreateNamedPipe(const char *lpName, uint32_t dwOpenMode, uint32_t dwPipeMode, uint32_t nMaxInstances,
                         uint32_t nOutBufferSize, uint32_t nInBufferSize, uint32_t nDefaultTimeOut, void *lpSecurityAttributes)
{
    (void)dwOpenMode; (void)dwPipeMode; (void)nMaxInstances; (void)nOutBufferSize; (void)nInBufferSize;
    (void)nDefaultTimeOut; (void)lpSecurityAttributes;
    const char *prefix = "\\\\.\\pipe\\";
    if (lpName == NULL) {
        errno = ERROR_INVALID_NAME;
        return -1;
    }
    const char *name = strncmp(lpName, prefix, strlen(prefix)) == 0 ? lpName + strlen(prefix) : lpName;
    const char *tmp = getenv("TMPDIR");

    HANDLE_ENTRY *p = calloc(1, sizeof(HANDLE_ENTRY));
    p->type = H_PIPE;
    p->client_fd = -1;
    int n = snprintf(p->path, sizeof(p->path), "%s/%s", (tmp && *tmp) ? tmp : "/tmp", name);
    if (*name == '\0' || strchr(name, '/') || strchr(name, '\\') || n >= (int)sizeof(p->path)) {
        free(p);
        errno = ERROR_INVALID_NAME;
        return -1;
    }

    struct sockaddr_un addr;
    memset(&addr, 0, sizeof(addr));
    addr.sun_family = AF_UNIX;
    strcpy(addr.sun_path, p->path);
    p->listen_fd = socket(AF_UNIX, SOCK_STREAM, 0);
    unlink(p->path);
    if (p->listen_fd < 0 || bind(p->listen_fd, (struct sockaddr *)&addr, sizeof(addr)) != 0
        || listen(p->listen_fd, 1) != 0) {
        int err = errno;
        if (p->listen_fd >= 0)
            close(p->listen_fd);
        free(p);
        errno = err;
        return -1;
    }
    return new_handle(p);
}

/* Ties the OVERLAPPED's event to the pending operation of pipe h. */
static int start_pending(intptr_t h, HANDLE_ENTRY *p, int op, OVERLAPPED *ov)
{
    HANDLE_ENTRY *ev = ov ? get(ov->hEvent, H_EVENT) : NULL;
    p->op = op;
    if (ev) {
        ev->signaled = 0;
        ev->pending_pipe = h;
    }
    errno = ERROR_IO_PENDING;
    return 0;
}

int ConnectNamedPipe(intptr_t hNamedPipe, OVERLAPPED *lpOverlapped)
{
    HANDLE_ENTRY *p = get(hNamedPipe, H_PIPE);
    if (p == NULL)
        return 0;
    close_client(p);
    struct pollfd pfd = { p->listen_fd, POLLIN, 0 };
    if (poll(&pfd, 1, 0) > 0 && (p->client_fd = accept(p->listen_fd, NULL, NULL)) >= 0) {
        errno = ERROR_PIPE_CONNECTED;
        return 0;
    }
    return start_pending(hNamedPipe, p, OP_CONNECT, lpOverlapped);
}

int ReadFile(intptr_t hFile, void *lpBuffer, uint32_t nNumberOfBytesToRead, uint32_t *lpNumberOfBytesRead, OVERLAPPED *lpOverlapped)
{
    HANDLE_ENTRY *p = get(hFile, H_PIPE);
    if (lpNumberOfBytesRead)
        *lpNumberOfBytesRead = 0;
    if (p == NULL)
        return 0;
    if (p->client_fd < 0) {
        errno = ERROR_PIPE_NOT_CONNECTED;
        return 0;
    }
    ssize_t r = recv(p->client_fd, lpBuffer, nNumberOfBytesToRead, MSG_DONTWAIT);
    if (r > 0) {
        if (lpNumberOfBytesRead)
            *lpNumberOfBytesRead = (uint32_t)r;
        return 1;
    }
    if (r < 0 && (errno == EAGAIN || errno == EWOULDBLOCK)) {
        p->read_buf = lpBuffer;
        p->read_len = nNumberOfBytesToRead;
        return start_pending(hFile, p, OP_READ, lpOverlapped);
    }
    errno = ERROR_BROKEN_PIPE;
    return 0;
}

int WriteFile(intptr_t hFile, const void *lpBuffer, uint32_t nNumberOfBytesToWrite, uint32_t *lpNumberOfBytesWritten, OVERLAPPED *lpOverlapped)
{
    (void)lpOverlapped;
    HANDLE_ENTRY *p = get(hFile, H_PIPE);
    uint32_t done = 0;
    if (lpNumberOfBytesWritten)
        *lpNumberOfBytesWritten = 0;
    if (p == NULL)
        return 0;
    if (p->client_fd < 0) {
        errno = ERROR_PIPE_NOT_CONNECTED;
        return 0;
    }
    while (done < nNumberOfBytesToWrite) {
        ssize_t r = send(p->client_fd, (const char *)lpBuffer + done, nNumberOfBytesToWrite - done, MSG_NOSIGNAL);
        if (r <= 0) {
            errno = ERROR_BROKEN_PIPE;
            return 0;
        }
        done += (uint32_t)r;
    }
    if (lpNumberOfBytesWritten)
        *lpNumberOfBytesWritten = done;
    return 1;
}

int GetOverlappedResult(intptr_t hFile, OVERLAPPED *lpOverlapped, uint32_t *lpNumberOfBytesTransferred, int bWait)
{
    (void)lpOverlapped;
    HANDLE_ENTRY *p = get(hFile, H_PIPE);
    if (lpNumberOfBytesTransferred)
        *lpNumberOfBytesTransferred = 0;
    if (p == NULL)
        return 0;
    if (p->op != OP_READ)
        return p->client_fd >= 0;
    ssize_t r = recv(p->client_fd, p->read_buf, p->read_len, bWait ? 0 : MSG_DONTWAIT);
    if (r < 0 && (errno == EAGAIN || errno == EWOULDBLOCK)) {
        errno = ERROR_IO_INCOMPLETE;
        return 0;
    }
    p->op = OP_NONE;
    if (r <= 0) {
        errno = ERROR_BROKEN_PIPE;   /* the client has gone */
        return 0;
    }
    if (lpNumberOfBytesTransferred)
        *lpNumberOfBytesTransferred = (uint32_t)r;
    return 1;
}

int PeekNamedPipe(intptr_t hNamedPipe, void *lpBuffer, uint32_t nBufferSize, uint32_t *lpBytesRead,
                  uint32_t *lpTotalBytesAvail, uint32_t *lpBytesLeftThisMessage)
{
    HANDLE_ENTRY *p = get(hNamedPipe, H_PIPE);
    int avail = 0;
    if (p == NULL)
        return 0;
    if (p->client_fd < 0 || ioctl(p->client_fd, FIONREAD, &avail) != 0) {
        errno = ERROR_BROKEN_PIPE;
        return 0;
    }
    ssize_t r = (lpBuffer && nBufferSize) ? recv(p->client_fd, lpBuffer, nBufferSize, MSG_PEEK | MSG_DONTWAIT) : 0;
    if (lpBytesRead)
        *lpBytesRead = r > 0 ? (uint32_t)r : 0;
    if (lpTotalBytesAvail)
        *lpTotalBytesAvail = (uint32_t)avail;
    if (lpBytesLeftThisMessage)
        *lpBytesLeftThisMessage = 0;
    return 1;
}

int DisconnectNamedPipe(intptr_t hNamedPipe)
{
    HANDLE_ENTRY *p = get(hNamedPipe, H_PIPE);
    if (p == NULL)
        return 0;
    close_client(p);
    return 1;
}

intptr_t CreateEvent(void *lpEventAttributes, int bManualReset, int bInitialState, const char *lpName)
{
    (void)lpEventAttributes; (void)lpName;
    HANDLE_ENTRY *e = calloc(1, sizeof(HANDLE_ENTRY));
    e->type = H_EVENT;
    e->manual_reset = bManualReset;
    e->signaled = bInitialState;
    return new_handle(e);
}

int ResetEvent(intptr_t hEvent)
{
    HANDLE_ENTRY *e = get(hEvent, H_EVENT);
    if (e == NULL)
        return 0;
    e->signaled = 0;
    return 1;
}

/* Polls the pipe that the event waits for; 1 when its connect or read has completed. */
static int poll_pending(HANDLE_ENTRY *e, uint32_t ms)
{
    HANDLE_ENTRY *p = get(e->pending_pipe, H_PIPE);
    if (p == NULL || p->op == OP_NONE)
        return 0;
    struct pollfd pfd = { p->op == OP_CONNECT ? p->listen_fd : p->client_fd, POLLIN, 0 };
    if (poll(&pfd, 1, ms == INFINITE ? -1 : (int)ms) <= 0)
        return 0;
    if (p->op == OP_CONNECT) {
        p->client_fd = accept(p->listen_fd, NULL, NULL);
        if (p->client_fd < 0)
            return 0;
        p->op = OP_NONE;
    }
    /* a pending read stays pending: GetOverlappedResult takes the data */
    return 1;
}

uint32_t WaitForSingleObject(intptr_t hHandle, uint32_t dwMilliseconds)
{
    HANDLE_ENTRY *e = get(hHandle, H_EVENT);
    if (e == NULL)
        return 0xFFFFFFFFu;   /* WAIT_FAILED */
    if (!e->signaled)
        e->signaled = poll_pending(e, dwMilliseconds);
    if (!e->signaled)
        return WAIT_TIMEOUT;
    if (!e->manual_reset)
        e->signaled = 0;
    return WAIT_OBJECT_0;
}

int CloseHandle(intptr_t hObject)
{
    HANDLE_ENTRY *e = (hObject > 0 && hObject < MAX_HANDLES) ? g_handles[hObject] : NULL;
    if (e == NULL) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    pthread_mutex_lock(&g_lock);
    g_handles[hObject] = NULL;
    pthread_mutex_unlock(&g_lock);
    if (e->type == H_PIPE) {
        close_client(e);
        close(e->listen_fd);
        unlink(e->path);
    }
    free(e);
    return 1;
}

/*
 * Stand-in for the Windows API functions (user32, shell32, advapi32, kernel32) and the CAD host's acedTrans
 * export that the plug-in calls through P/Invoke. Under Mono on Linux there is no Windows window manager,
 * registry or recycle bin: the plug-in's settings file maps those DLL names to this library (<dllmap>).
 *  - window functions: there are no Win32 windows to find, focus or message, so they find nothing and do nothing;
 *    the foreground window is taken as one of this process's (the only program on its display);
 *  - GetLastInputInfo: no input devices are read, so the last input is taken as now (the user counts as active);
 *  - SHFileOperation: FO_DELETE deletes the files or folders named (there is no recycle bin);
 *  - RegOpenKeyEx: there is no registry, so every key is "not found";
 *  - acedTrans: the host stand-in has no user coordinate system or view twist, so every coordinate system is
 *    the world's and the point is copied.
 * Build: gcc -shared -fPIC -o bin/libwin32stub.so stubs/Win32/win32.c
 */
#define _GNU_SOURCE
#include <ftw.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

typedef void *HWND;

HWND FindWindow(const char *cls, const char *title) { return 0; }
HWND FindWindowEx(HWND parent, HWND after, const char *cls, const char *title) { return 0; }
int PostMessage(HWND h, int msg, int wp, int lp) { return 0; }
int SendMessage(HWND h, int msg, int wp, void *lp) { return 0; }
int SendMessageA(HWND h, int msg, int wp, void *lp) { return 0; }
int ShowWindow(HWND h, unsigned cmd) { return 0; }
int SetForegroundWindow(HWND h) { return 0; }
void SwitchToThisWindow(HWND h, int altTab) { }
int EnableWindow(HWND h, int enable) { return 0; }
HWND SetFocus(HWND h) { return 0; }
int ReleaseCapture(void) { return 1; }
HWND GetForegroundWindow(void) { return (HWND)1; }
int GetWindowThreadProcessId(HWND h, int *pid) { if (pid) *pid = h ? getpid() : 0; return h ? 1 : 0; }
int LockWorkStation(void) { return 0; }
/* LASTINPUTINFO { cbSize; dwTime }: dwTime in the tick count's milliseconds, as Environment.TickCount reads them. */
int GetLastInputInfo(uint32_t *info)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC_COARSE, &now);
    info[1] = (uint32_t)(now.tv_sec * 1000 + now.tv_nsec / 1000000);
    return 1;
}
unsigned GetLastError(void) { return 0; }

int RegOpenKeyEx(uintptr_t root, const char *sub, unsigned opts, int sam, void **result)
{
    if (result) *result = 0;
    return 2; /* ERROR_FILE_NOT_FOUND */
}

/* acedTrans(point, from, to, disp, result): RTNORM */
int acedTrans(const double *pt, void *from, void *to, int disp, double *result)
{
    memcpy(result, pt, 3 * sizeof(double));
    return 5100;
}

/* SHFILEOPSTRUCTW as the plug-in marshals it (strings are UTF-16). */
typedef struct {
    HWND hwnd;
    unsigned wFunc;
    const uint16_t *pFrom;
    const uint16_t *pTo;
    unsigned short fFlags;
    int fAnyOperationsAborted;
    void *hNameMappings;
    const uint16_t *lpszProgressTitle;
} SHFILEOPSTRUCTW;

static int remove_entry(const char *path, const struct stat *st, int flag, struct FTW *ftw)
{
    return remove(path);
}

/* UTF-16 to UTF-8, backslashes to slashes; returns the length read including the terminator. */
static size_t to_utf8(const uint16_t *s, char *out, size_t size)
{
    size_t i = 0, n = 0;
    for (; s[i]; i++) {
        unsigned c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        }
        if (n + 4 >= size) break;
        if (c == '\\') out[n++] = '/';
        else if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | (c >> 6); out[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[n++] = 0xE0 | (c >> 12); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xF0 | (c >> 18); out[n++] = 0x80 | ((c >> 12) & 0x3F); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
    return i + 1;
}

int SHFileOperation(SHFILEOPSTRUCTW *op)
{
    char path[4096];
    const uint16_t *p = op->pFrom;
    if (op->wFunc != 3 || !p) return 0x78; /* only FO_DELETE is used */
    while (*p) {
        p += to_utf8(p, path, sizeof path);
        if (nftw(path, remove_entry, 16, FTW_DEPTH | FTW_PHYS) != 0) return 2;
    }
    return 0;
}

/* Stand-in for kernel32.dll's device files: CreateFile, CloseHandle and DeviceIoControl on the devices of Win32Api's virtual bus. */
#include <errno.h>
#include <stdint.h>

typedef uint16_t wchar;
/* The bus answers: open gives a handle or a Win32 error code (as a negative number); ioctl gives 0 or a Win32 error code. */
typedef intptr_t (*open_fn)(const wchar *path, uint32_t share);
typedef int (*close_fn)(intptr_t handle);
typedef int (*ioctl_fn)(intptr_t handle, uint32_t code, const void *in, uint32_t inSize, void *out, uint32_t outSize, uint32_t *returned);
static open_fn bus_open;
static close_fn bus_close;
static ioctl_fn bus_ioctl;

void Win32Api_SetKernel32Provider(open_fn o, close_fn c, ioctl_fn i) { bus_open = o; bus_close = c; bus_ioctl = i; }

/* No bus: no device file exists (ERROR_FILE_NOT_FOUND). Errors are handed on as the last error (errno). */
intptr_t CreateFileW(const wchar *path, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t flags, intptr_t tmpl)
{
    intptr_t h = bus_open ? bus_open(path, share) : -2;
    if (h < 0) { errno = (int)-h; return -1; }
    return h;
}

int CloseHandle(intptr_t handle)
{
    if (bus_close && bus_close(handle)) return 1;
    errno = 6; /* ERROR_INVALID_HANDLE */
    return 0;
}

int DeviceIoControl(intptr_t handle, uint32_t code, const void *in, uint32_t inSize, void *out, uint32_t outSize, uint32_t *returned, void *overlapped)
{
    uint32_t n = 0;
    int error = bus_ioctl ? bus_ioctl(handle, code, in, inSize, out, outSize, &n) : 6;
    if (returned) *returned = n;
    if (error) { errno = error; return 0; }
    return 1;
}

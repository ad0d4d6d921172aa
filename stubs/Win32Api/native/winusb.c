/* Stand-in for winusb.dll: a device file of Win32Api's virtual bus opened through CreateFile is interface 0 with one bulk IN and one bulk OUT pipe. */
#include <errno.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

#define PIPE_OUT 0x01
#define PIPE_IN 0x81

typedef struct { uint8_t bLength, bDescriptorType, bInterfaceNumber, bAlternateSetting, bNumEndpoints, bInterfaceClass, bInterfaceSubClass, bInterfaceProtocol, iInterface; } USB_INTERFACE_DESCRIPTOR;
typedef struct { int32_t PipeType; uint8_t PipeId; uint16_t MaximumPacketSize; uint8_t Interval; } WINUSB_PIPE_INFORMATION;

/* The bus answers whether a handle is an open device file and gives its packet size. */
typedef int (*device_fn)(intptr_t handle, uint16_t *packetSize);
static device_fn bus_device;

void Win32Api_SetWinUsbProvider(device_fn d) { bus_device = d; }

static int device(intptr_t handle, uint16_t *size)
{
    uint16_t s;
    return bus_device && bus_device(handle, size ? size : &s);
}

int WinUsb_Initialize(intptr_t deviceHandle, intptr_t *interfaceHandle)
{
    *interfaceHandle = 0;
    if (!device(deviceHandle, 0)) { errno = 6; /* ERROR_INVALID_HANDLE */ return 0; }
    *interfaceHandle = deviceHandle;
    return 1;
}

int WinUsb_Free(intptr_t interfaceHandle) { return device(interfaceHandle, 0); }

int WinUsb_QueryInterfaceSettings(intptr_t interfaceHandle, uint8_t alternate, USB_INTERFACE_DESCRIPTOR *desc)
{
    memset(desc, 0, sizeof *desc);
    if (!device(interfaceHandle, 0) || alternate != 0) { errno = 259; /* ERROR_NO_MORE_ITEMS */ return 0; }
    *desc = (USB_INTERFACE_DESCRIPTOR){ 9, 4, 0, 0, 2, 0xFF, 0, 0, 0 };
    return 1;
}

int WinUsb_QueryPipe(intptr_t interfaceHandle, uint8_t alternate, uint8_t index, WINUSB_PIPE_INFORMATION *pipe)
{
    uint16_t size = 0;
    memset(pipe, 0, sizeof *pipe);
    if (!device(interfaceHandle, &size) || alternate != 0 || index > 1) { errno = 259; return 0; }
    *pipe = (WINUSB_PIPE_INFORMATION){ 2 /* UsbdPipeTypeBulk */, index == 0 ? PIPE_IN : PIPE_OUT, size, 0 };
    return 1;
}

int WinUsb_ReadPipe(intptr_t interfaceHandle, uint8_t pipe, uint8_t *buffer, uint32_t length, uint32_t *transferred, void *overlapped)
{
    *transferred = 0;
    if (pipe != PIPE_IN) { errno = 87; /* ERROR_INVALID_PARAMETER */ return 0; }
    ssize_t n = read((int)interfaceHandle, buffer, length);
    if (n <= 0) { errno = 22; /* ERROR_BAD_COMMAND */ return 0; }
    *transferred = (uint32_t)n;
    return 1;
}

int WinUsb_WritePipe(intptr_t interfaceHandle, uint8_t pipe, const uint8_t *buffer, uint32_t length, uint32_t *transferred, void *overlapped)
{
    *transferred = 0;
    if (pipe != PIPE_OUT) { errno = 87; return 0; }
    ssize_t n = write((int)interfaceHandle, buffer, length);
    if (n < 0) { errno = 22; return 0; }
    *transferred = (uint32_t)n;
    return 1;
}

/* Stand-in for setupapi.dll: device information sets over the present devices of Win32Api's virtual bus (interface paths and location information). */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar;
#define CAP 260
#define DIGCF_ALLCLASSES 0x4
#define SPDRP_LOCATION_INFORMATION 0x0D

typedef struct { uint32_t cbSize; uint8_t guid[16]; uint32_t flags; uintptr_t reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { uint32_t cbSize; uint8_t guid[16]; uint32_t devInst; uintptr_t reserved; } SP_DEVINFO_DATA;
typedef struct { uint8_t guid[16]; wchar path[CAP], location[CAP]; } entry;
typedef struct { int count; entry *items; } infoset;

/* The bus gives the index-th present device of a class (any class when guid is null) or with a path (any when null). */
typedef int (*device_fn)(const uint8_t *guid, const wchar *path, int index, uint8_t *guidOut, wchar *pathOut, wchar *locationOut, int cap);
static device_fn bus_device;

void Win32Api_SetSetupApiProvider(device_fn d) { bus_device = d; }

static void add(infoset *set, const uint8_t *guid, const wchar *path)
{
    entry e;
    for (int i = 0; bus_device && bus_device(guid, path, i, e.guid, e.path, e.location, CAP); i++) {
        set->items = realloc(set->items, (set->count + 1) * sizeof(entry));
        set->items[set->count++] = e;
    }
}

infoset *SetupDiCreateDeviceInfoList(const uint8_t *guid, intptr_t hwnd) { return calloc(1, sizeof(infoset)); }

infoset *SetupDiGetClassDevsW(const uint8_t *guid, const wchar *enumerator, intptr_t hwnd, uint32_t flags)
{
    infoset *set = calloc(1, sizeof(infoset));
    add(set, (flags & DIGCF_ALLCLASSES) ? 0 : guid, 0);
    return set;
}

int SetupDiDestroyDeviceInfoList(infoset *set)
{
    if (!set || set == (infoset *)-1) { errno = 6; return 0; }
    free(set->items);
    free(set);
    return 1;
}

static void interface_data(infoset *set, int i, SP_DEVICE_INTERFACE_DATA *data)
{
    memcpy(data->guid, set->items[i].guid, 16);
    data->flags = 1; /* SPINT_ACTIVE */
    data->reserved = (uintptr_t)i + 1;
}

int SetupDiEnumDeviceInterfaces(infoset *set, SP_DEVINFO_DATA *devinfo, const uint8_t *guid, uint32_t index, SP_DEVICE_INTERFACE_DATA *data)
{
    for (int i = 0; set && i < set->count; i++)
        if (!memcmp(set->items[i].guid, guid, 16) && index-- == 0) { interface_data(set, i, data); return 1; }
    errno = 259; /* ERROR_NO_MORE_ITEMS */
    return 0;
}

int SetupDiOpenDeviceInterfaceW(infoset *set, const wchar *path, uint32_t flags, SP_DEVICE_INTERFACE_DATA *data)
{
    int before = set->count;
    add(set, 0, path);
    if (set->count == before) { errno = 0xE000020B; /* ERROR_NO_SUCH_DEVICE_INTERFACE */ return 0; }
    if (data) interface_data(set, before, data);
    return 1;
}

/* SP_DEVICE_INTERFACE_DETAIL_DATA_W: cbSize, then the path from offset 4. */
int SetupDiGetDeviceInterfaceDetailW(infoset *set, const SP_DEVICE_INTERFACE_DATA *data, uint8_t *detail, uint32_t size, uint32_t *required, SP_DEVINFO_DATA *devinfo)
{
    int i = (int)data->reserved - 1;
    if (!set || i < 0 || i >= set->count) { errno = 87; /* ERROR_INVALID_PARAMETER */ return 0; }
    uint32_t n = 0;
    while (set->items[i].path[n]) n++;
    uint32_t need = 4 + (n + 1) * 2;
    if (required) *required = need;
    if (devinfo) { memcpy(devinfo->guid, set->items[i].guid, 16); devinfo->devInst = (uint32_t)i + 1; devinfo->reserved = (uintptr_t)i + 1; }
    if (!detail || size < need) { errno = 122; /* ERROR_INSUFFICIENT_BUFFER */ return 0; }
    memcpy(detail + 4, set->items[i].path, (n + 1) * 2);
    return 1;
}

int SetupDiGetDeviceRegistryPropertyW(infoset *set, const SP_DEVINFO_DATA *devinfo, uint32_t property, uint32_t *type, uint8_t *buffer, uint32_t size, uint32_t *required)
{
    int i = (int)devinfo->reserved - 1;
    if (!set || i < 0 || i >= set->count) { errno = 87; return 0; }
    if (property != SPDRP_LOCATION_INFORMATION || !set->items[i].location[0]) { errno = 13; /* ERROR_INVALID_DATA */ return 0; }
    uint32_t n = 0;
    while (set->items[i].location[n]) n++;
    uint32_t need = (n + 1) * 2;
    if (type) *type = 1; /* REG_SZ */
    if (required) *required = need;
    if (!buffer || size < need) { errno = 122; return 0; }
    memcpy(buffer, set->items[i].location, need);
    return 1;
}

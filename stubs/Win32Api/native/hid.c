/* Stand-in for hid.dll: the four entry points the code imports; capabilities come from the virtual device bus of Win32Api. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int (*caps_provider)(intptr_t handle, uint16_t *input, uint16_t *output, uint16_t *feature);
static caps_provider provider;

void Win32Api_SetCapsProvider(caps_provider p) { provider = p; }

void HidD_GetHidGuid(unsigned char *guid)
{
    static const unsigned char hid[16] = { 0xB2, 0x55, 0x1E, 0x4D, 0x6F, 0xF1, 0xCF, 0x11, 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 };
    memcpy(guid, hid, 16);
}

int HidD_GetPreparsedData(intptr_t handle, void **data)
{
    uint16_t in, out, feature;
    if (!provider || !provider(handle, &in, &out, &feature))
        return 0;
    intptr_t *p = malloc(sizeof(intptr_t));
    *p = handle;
    *data = p;
    return 1;
}

int HidD_FreePreparsedData(void *data)
{
    free(data);
    return 1;
}

/* HIDP_CAPS: Usage, UsagePage, InputReportByteLength, OutputReportByteLength, FeatureReportByteLength, ... (64 bytes). */
int32_t HidP_GetCaps(void *data, uint16_t *caps)
{
    memset(caps, 0, 64);
    if (!data || !provider || !provider(*(intptr_t *)data, &caps[2], &caps[3], &caps[4]))
        return (int32_t)0xC0110001; /* HIDP_STATUS_INVALID_PREPARSED_DATA */
    return 0x00110000; /* HIDP_STATUS_SUCCESS */
}

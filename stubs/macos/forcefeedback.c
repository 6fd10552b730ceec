/* Stand-in of the ForceFeedback framework for this project: FF devices over the virtual HID devices, driven by the 360Controller driver's escape commands. */
#include <stdlib.h>
#include <string.h>
#include "macos.h"

#define FF_OK 0
#define FFERR_UNSUPPORTED ((HRESULT)0x80000001)
#define FFERR_INVALIDPARAM ((HRESULT)0x80000003)
#define FFERR_NOINTERFACE ((HRESULT)0x80000004)

typedef struct {
    uint32_t ffSpecVer, supportedEffects, emulatedEffects, subType, numFfAxes;
    uint8_t ffAxes[32];
    uint32_t storageCapacity, playbackCapacity, firmwareVer, hardwareVer, driverVer;
} FFCAPABILITIES;

typedef struct {
    uint32_t dwSize, dwCommand;
    void *lpvInBuffer;
    uint32_t cbInBuffer;
    void *lpvOutBuffer;
    uint32_t cbOutBuffer;
} FFEFFESCAPE;

typedef struct { vdev *dev; } ffdevice;

EXPORT HRESULT FFIsForceFeedback(io_object_t hidDevice)
{
    vdev *d = io_service(hidDevice);
    if (!d) return FFERR_INVALIDPARAM;
    return d->motors > 0 ? FF_OK : FFERR_NOINTERFACE;
}

EXPORT HRESULT FFCreateDevice(io_object_t hidDevice, void **pDeviceReference)
{
    HRESULT r = FFIsForceFeedback(hidDevice);
    if (r != FF_OK) return r;
    ffdevice *f = malloc(sizeof *f);
    f->dev = io_service(hidDevice);
    IOObjectRetain(hidDevice);
    *pDeviceReference = f;
    return FF_OK;
}

EXPORT HRESULT FFReleaseDevice(void *deviceReference)
{
    ffdevice *f = deviceReference;
    IOObjectRelease(f->dev->id);
    free(f);
    return FF_OK;
}

/* A rumble pad with one force-feedback axis per motor; the plug-in reads only that count. */
EXPORT HRESULT FFDeviceGetForceFeedbackCapabilities(void *deviceReference, FFCAPABILITIES *caps)
{
    memset(caps, 0, sizeof *caps);
    caps->numFfAxes = (uint32_t)((ffdevice *)deviceReference)->dev->motors;
    return FF_OK;
}

/* The 360Controller driver's escapes that the plug-in sends: command 0 with 1 byte turns manual
   motor control on (non-zero) or off; command 1 with 2 bytes sets the left (large) and right
   (small) motor levels while manual control is on. */
EXPORT HRESULT FFDeviceEscape(void *deviceReference, FFEFFESCAPE *escape)
{
    vdev *d = ((ffdevice *)deviceReference)->dev;
    const uint8_t *in = escape->lpvInBuffer;
    if (escape->dwCommand == 0) {
        if (escape->cbInBuffer != 1) return FFERR_INVALIDPARAM;
        d->manual = in[0] != 0;
        return FF_OK;
    }
    if (escape->dwCommand == 1) {
        if (escape->cbInBuffer != 2) return FFERR_INVALIDPARAM;
        if (d->manual) {
            d->left = in[0];
            d->right = in[1];
        }
        return FF_OK;
    }
    return FFERR_UNSUPPORTED;
}

/* Stand-in of the macOS frameworks (CoreFoundation, IOKit, ForceFeedback, OSServices) for this project: shared types. */
#ifndef MACOS_STUB_H
#define MACOS_STUB_H

#include <stdint.h>
#include <stddef.h>

#define EXPORT __attribute__((visibility("default")))

/* Apple's C types. Functions that Apple declares as returning Boolean return an int 0 or 1 here,
   because the plug-in's IOKit imports read bool as 4 bytes. */
typedef long CFIndex;
typedef unsigned long CFTypeID;
typedef CFIndex CFNumberType;
typedef uint32_t CFStringEncoding;
typedef const void *CFTypeRef;
typedef const void *CFAllocatorRef;
typedef uint16_t UniChar;
typedef struct { CFIndex location, length; } CFRange;
typedef int IOReturn;
typedef int kern_return_t;
typedef int HRESULT;
typedef uint32_t io_object_t;
typedef uint32_t IOOptionBits;

#define KERN_SUCCESS 0
#define KERN_INVALID_ARGUMENT 4
#define kIOReturnSuccess 0
#define kIOReturnBadArgument ((IOReturn)0xe00002c2)
#define kIOReturnNoDevice ((IOReturn)0xe00002c0)
#define kIOReturnNotOpen ((IOReturn)0xe00002cd)
#define kIOReturnNotFound ((IOReturn)0xe00002f0)

/* The plug-in only passes the kCFType... callback tables on, so the key callbacks leave out hash:
   keys are found with equal. */
typedef struct {
    CFIndex version;
    const void *(*retain)(CFAllocatorRef allocator, const void *value);
    void (*release)(CFAllocatorRef allocator, const void *value);
    const void *(*copyDescription)(const void *value);
    unsigned char (*equal)(const void *value1, const void *value2);
} CFArrayCallBacks, CFDictionaryKeyCallBacks, CFDictionaryValueCallBacks;

/* Every CF object starts with its type id and retain count; a negative count marks a constant. */
typedef struct { CFTypeID type; long rc; } cfobj;
enum { T_STRING = 7, T_NUMBER, T_ARRAY, T_DICT, T_RUNLOOP, T_MANAGER, T_DEVICE, T_ELEMENT, T_QUEUE, T_VALUE };

typedef struct { cfobj h; const char *s; } cfstring;              /* UTF-8 bytes */
typedef struct { cfobj h; CFNumberType type; int64_t v; } cfnumber;
typedef struct { cfobj h; CFArrayCallBacks cb; CFIndex n, cap; const void **v; } cfarray;
typedef struct {
    cfobj h;
    CFDictionaryKeyCallBacks kcb;
    CFDictionaryValueCallBacks vcb;
    CFIndex n, cap;
    const void **k, **v;
} cfdict;

extern EXPORT const CFArrayCallBacks kCFTypeArrayCallBacks;
extern EXPORT const CFDictionaryKeyCallBacks kCFTypeDictionaryKeyCallBacks;
extern EXPORT const CFDictionaryValueCallBacks kCFTypeDictionaryValueCallBacks;

EXPORT CFTypeRef CFRetain(CFTypeRef cf);
EXPORT void CFRelease(CFTypeRef cf);
EXPORT void *CFArrayCreateMutable(CFAllocatorRef allocator, CFIndex capacity, const CFArrayCallBacks *callBacks);
EXPORT void CFArrayAppendValue(void *theArray, const void *value);
EXPORT void *CFDictionaryCreateMutable(CFAllocatorRef allocator, CFIndex capacity,
    const CFDictionaryKeyCallBacks *keyCallBacks, const CFDictionaryValueCallBacks *valueCallBacks);
EXPORT void CFDictionarySetValue(void *theDict, const void *key, const void *value);
EXPORT const void *CFStringCreateWithCString(CFAllocatorRef alloc, const char *cStr, CFStringEncoding encoding);
EXPORT const void *CFNumberCreate(CFAllocatorRef allocator, CFNumberType theType, const void *valuePtr);

void *cf_new(CFTypeID type, size_t size);
int cf_equal(const void *a, const void *b);
const void *cf_dict_get(const cfdict *d, const void *key);
void cf_array_remove(cfarray *a, CFIndex i);
void iokit_free(cfobj *o);   /* frees the insides of an IOKit CF object (manager, device, element, queue, value) */

/* An IOKit registry object (io_object_t) with its retain count. */
typedef struct { int kind; long rc; } ioobj;
enum { IO_SERVICE = 1, IO_ITERATOR };

/* A virtual HID device: the IOHIDDevice service in the registry. */
typedef struct {
    ioobj o;
    io_object_t id;
    int attached;
    const char *class_name;   /* its driver's class */
    cfdict *props;
    cfarray *elements;        /* every element, the application collection first */
    int motors;               /* force-feedback motors; 0: no force feedback */
    int manual, left, right;  /* 360Controller driver state: manual motor control and the motor levels */
} vdev;

vdev *io_service(io_object_t id);
EXPORT kern_return_t IOObjectRetain(io_object_t object);
EXPORT kern_return_t IOObjectRelease(io_object_t object);

#endif

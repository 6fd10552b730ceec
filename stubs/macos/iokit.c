/* Stand-in of the IOKit framework (registry, HID manager, devices, elements, queues, values, power assertions) and of OSServices' UpdateSystemActivity for this project, over virtual HID devices, with the stub_ control functions that attach and drive them. */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include "macos.h"

typedef void (*IOHIDCallback)(void *context, IOReturn result, void *sender);
typedef void (*IOHIDDeviceCallback)(void *context, IOReturn result, void *sender, void *device);

typedef struct element {
    cfobj h;
    uint32_t type, page, usage, cookie, report_size;
    CFIndex min, max;
    int null_state;
    struct element *parent;
    cfarray *children;   /* collections only */
} element;

typedef struct { cfobj h; vdev *dev; int open; } hiddevice;
typedef struct { cfobj h; element *elem; CFIndex value; } hidvalue;

typedef struct queue {
    cfobj h;
    hiddevice *dev;
    cfarray *elements;
    hidvalue **values;   /* ring of depth values */
    CFIndex depth, head, count;
    IOHIDCallback cb;
    void *ctx;
    int scheduled, started;
    struct queue *next;
} queue;

typedef struct manager {
    cfobj h;
    cfarray *matching;   /* dictionaries; NULL matches every device */
    cfarray *devices;    /* IOHIDDevice refs of the matched devices */
    IOHIDDeviceCallback match_cb, remove_cb;
    void *match_ctx, *remove_ctx;
    int scheduled, open;
    struct manager *next;
} manager;

typedef struct { ioobj o; io_object_t *ids; int n, pos; } ioiter;

static ioobj **objs;          /* registry objects by id - 1; ids are never reused */
static io_object_t nobjs;
static manager *managers;     /* live managers and queues, to which the control functions deliver */
static queue *queues;
static uint32_t *assertions;  /* power assertions held */
static int nassertions;
static uint32_t last_assertion;
static int activity_count;

/* The plug-in also releases objects from finalizer and worker threads, so the registry and the
   lists are kept under one lock. It is recursive, and held while callbacks run. */
static pthread_mutex_t mu = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
#define LOCKED(stmt) do { pthread_mutex_lock(&mu); stmt; pthread_mutex_unlock(&mu); } while (0)

/* Registry */

static io_object_t io_add(ioobj *o, int kind)
{
    o->kind = kind;
    o->rc = 1;
    objs = realloc(objs, (nobjs + 1) * sizeof *objs);
    objs[nobjs++] = o;
    return nobjs;
}

static ioobj *io_get(io_object_t id) { return id && id <= nobjs ? objs[id - 1] : NULL; }

vdev *io_service(io_object_t id)
{
    ioobj *o = io_get(id);
    return o && o->kind == IO_SERVICE ? (vdev *)o : NULL;
}

static kern_return_t io_retain(io_object_t object)
{
    ioobj *o = io_get(object);
    if (!o) return KERN_INVALID_ARGUMENT;
    o->rc++;
    return KERN_SUCCESS;
}

static kern_return_t io_release(io_object_t object)
{
    ioobj *o = io_get(object);
    if (!o) return KERN_INVALID_ARGUMENT;
    if (--o->rc > 0) return KERN_SUCCESS;
    objs[object - 1] = NULL;
    if (o->kind == IO_SERVICE) {
        CFRelease(((vdev *)o)->props);
        CFRelease(((vdev *)o)->elements);
    } else {
        ioiter *it = (ioiter *)o;
        for (int i = 0; i < it->n; i++) io_release(it->ids[i]);
        free(it->ids);
    }
    free(o);
    return KERN_SUCCESS;
}

EXPORT kern_return_t IOObjectRetain(io_object_t object)
{
    kern_return_t r;
    LOCKED(r = io_retain(object));
    return r;
}

EXPORT kern_return_t IOObjectRelease(io_object_t object)
{
    kern_return_t r;
    LOCKED(r = io_release(object));
    return r;
}

/* Every device is an IOHIDDevice; the plug-in asks for no other base class. */
static int conforms(const vdev *d, const char *name)
{
    return !strcmp(d->class_name, name) || !strcmp("IOHIDDevice", name);
}

EXPORT int IOObjectConformsTo(io_object_t object, const char *className)
{
    vdev *d = io_service(object);
    return d && conforms(d, className);
}

/* A device matches a dictionary when it conforms to its IOProviderClass and holds every other key
   with an equal value among its properties. */
static int matches(const vdev *d, const cfdict *m)
{
    for (CFIndex i = 0; i < m->n; i++) {
        const char *key = ((const cfstring *)m->k[i])->s;
        if (!strcmp(key, "IOProviderClass")) {
            if (!conforms(d, ((const cfstring *)m->v[i])->s)) return 0;
        } else if (!cf_equal(cf_dict_get(d->props, m->k[i]), m->v[i])) {
            return 0;
        }
    }
    return 1;
}

static void set_value(cfdict *d, const char *key, const void *value)
{
    const void *k = CFStringCreateWithCString(NULL, key, 0x08000100);
    CFDictionarySetValue(d, k, value);
    CFRelease(k);
    CFRelease(value);
}

static void set_string(cfdict *d, const char *key, const char *s)
{
    if (s) set_value(d, key, CFStringCreateWithCString(NULL, s, 0x08000100));
}

static void set_number(cfdict *d, const char *key, int32_t v)
{
    set_value(d, key, CFNumberCreate(NULL, 3, &v));
}

EXPORT void *IOServiceMatching(const char *name)
{
    cfdict *d = CFDictionaryCreateMutable(NULL, 0, &kCFTypeDictionaryKeyCallBacks, &kCFTypeDictionaryValueCallBacks);
    set_string(d, "IOProviderClass", name);
    return d;
}

/* Lists the attached devices that match; consumes one reference of matching. */
EXPORT kern_return_t IOServiceGetMatchingServices(uint32_t mainPort, const void *matching, io_object_t *existing)
{
    (void)mainPort;
    ioiter *it = calloc(1, sizeof *it);
    pthread_mutex_lock(&mu);
    for (io_object_t id = 1; id <= nobjs; id++) {
        vdev *d = io_service(id);
        if (!d || !d->attached || !matches(d, matching)) continue;
        it->ids = realloc(it->ids, (it->n + 1) * sizeof *it->ids);
        it->ids[it->n++] = id;
        d->o.rc++;
    }
    CFRelease(matching);
    *existing = io_add(&it->o, IO_ITERATOR);
    pthread_mutex_unlock(&mu);
    return KERN_SUCCESS;
}

EXPORT io_object_t IOIteratorNext(io_object_t iterator)
{
    io_object_t id = 0;
    pthread_mutex_lock(&mu);
    ioiter *it = (ioiter *)io_get(iterator);
    if (it->pos < it->n) io_retain(id = it->ids[it->pos++]);
    pthread_mutex_unlock(&mu);
    return id;
}

/* CF objects of IOKit */

static void queue_unlink(queue *q)
{
    for (queue **p = &queues; *p; p = &(*p)->next)
        if (*p == q) { *p = q->next; return; }
}

static void manager_unlink(manager *m)
{
    for (manager **p = &managers; *p; p = &(*p)->next)
        if (*p == m) { *p = m->next; return; }
}

void iokit_free(cfobj *o)
{
    pthread_mutex_lock(&mu);
    if (o->type == T_MANAGER) {
        manager *m = (manager *)o;
        manager_unlink(m);
        if (m->matching) CFRelease(m->matching);
        CFRelease(m->devices);
    } else if (o->type == T_DEVICE) {
        io_release(((hiddevice *)o)->dev->id);
    } else if (o->type == T_ELEMENT) {
        if (((element *)o)->children) CFRelease(((element *)o)->children);
    } else if (o->type == T_QUEUE) {
        queue *q = (queue *)o;
        queue_unlink(q);
        for (; q->count > 0; q->count--, q->head = (q->head + 1) % q->depth) CFRelease(q->values[q->head]);
        free(q->values);
        CFRelease(q->elements);
        CFRelease(q->dev);
    } else if (o->type == T_VALUE) {
        CFRelease(((hidvalue *)o)->elem);
    }
    pthread_mutex_unlock(&mu);
}

/* IOHIDDevice */

EXPORT CFTypeID IOHIDDeviceGetTypeID(void) { return T_DEVICE; }

static hiddevice *device_ref(vdev *d)
{
    hiddevice *h = cf_new(T_DEVICE, sizeof *h);
    h->dev = d;
    d->o.rc++;
    return h;
}

EXPORT void *IOHIDDeviceCreate(CFAllocatorRef allocator, io_object_t service)
{
    (void)allocator;
    hiddevice *h = NULL;
    pthread_mutex_lock(&mu);
    vdev *d = io_service(service);
    if (d && d->attached) h = device_ref(d);
    pthread_mutex_unlock(&mu);
    return h;
}

EXPORT IOReturn IOHIDDeviceOpen(void *device, IOOptionBits options)
{
    (void)options;
    hiddevice *h = device;
    if (!h->dev->attached) return kIOReturnNoDevice;
    h->open = 1;
    return kIOReturnSuccess;
}

EXPORT IOReturn IOHIDDeviceClose(void *device, IOOptionBits options)
{
    (void)options;
    hiddevice *h = device;
    if (!h->open) return kIOReturnNotOpen;
    h->open = 0;
    return kIOReturnSuccess;
}

EXPORT const void *IOHIDDeviceGetProperty(void *device, const void *key)
{
    return cf_dict_get(((hiddevice *)device)->dev->props, key);
}

EXPORT int IOHIDDeviceSetProperty(void *device, const void *key, const void *property)
{
    CFDictionarySetValue(((hiddevice *)device)->dev->props, key, property);
    return 1;
}

/* Every element of the device; the plug-in passes no matching dictionary. */
EXPORT void *IOHIDDeviceCopyMatchingElements(void *device, const void *matching, IOOptionBits options)
{
    (void)matching;
    (void)options;
    cfarray *all = ((hiddevice *)device)->dev->elements;
    void *a = CFArrayCreateMutable(NULL, 0, &kCFTypeArrayCallBacks);
    for (CFIndex i = 0; i < all->n; i++) CFArrayAppendValue(a, all->v[i]);
    return a;
}

/* IOHIDElement: the virtual elements are absolute, non-wrapping variable fields. */

EXPORT CFTypeID IOHIDElementGetTypeID(void) { return T_ELEMENT; }
EXPORT void *IOHIDElementGetParent(void *e) { return ((element *)e)->parent; }
EXPORT void *IOHIDElementGetChildren(void *e) { return ((element *)e)->children; }
EXPORT uint32_t IOHIDElementGetType(void *e) { return ((element *)e)->type; }
EXPORT uint32_t IOHIDElementGetUsagePage(void *e) { return ((element *)e)->page; }
EXPORT uint32_t IOHIDElementGetUsage(void *e) { return ((element *)e)->usage; }
EXPORT uint32_t IOHIDElementGetCookie(void *e) { return ((element *)e)->cookie; }
EXPORT const void *IOHIDElementGetName(void *e) { (void)e; return NULL; }
EXPORT int IOHIDElementHasNullState(void *e) { return ((element *)e)->null_state; }
EXPORT int IOHIDElementIsArray(void *e) { (void)e; return 0; }
EXPORT int IOHIDElementIsRelative(void *e) { (void)e; return 0; }
EXPORT int IOHIDElementIsWrapping(void *e) { (void)e; return 0; }
EXPORT uint32_t IOHIDElementGetReportSize(void *e) { return ((element *)e)->report_size; }
EXPORT CFIndex IOHIDElementGetLogicalMin(void *e) { return ((element *)e)->min; }
EXPORT CFIndex IOHIDElementGetLogicalMax(void *e) { return ((element *)e)->max; }

/* IOHIDValue */

EXPORT void *IOHIDValueGetElement(void *value) { return ((hidvalue *)value)->elem; }
EXPORT CFIndex IOHIDValueGetIntegerValue(void *value) { return ((hidvalue *)value)->value; }

/* IOHIDQueue: a started queue of an open device receives the values of its elements. */

EXPORT void *IOHIDQueueCreate(CFAllocatorRef allocator, void *device, CFIndex depth, IOOptionBits options)
{
    (void)allocator;
    (void)options;
    queue *q = cf_new(T_QUEUE, sizeof *q);
    q->dev = (hiddevice *)CFRetain(device);
    q->depth = depth;
    q->values = calloc(depth, sizeof *q->values);
    q->elements = CFArrayCreateMutable(NULL, 0, &kCFTypeArrayCallBacks);
    LOCKED(q->next = queues; queues = q);
    return q;
}

static int holds(const cfarray *a, const void *value)
{
    for (CFIndex i = 0; i < a->n; i++)
        if (a->v[i] == value) return 1;
    return 0;
}

EXPORT void IOHIDQueueAddElement(void *q, void *e)
{
    if (!holds(((queue *)q)->elements, e)) CFArrayAppendValue(((queue *)q)->elements, e);
}

EXPORT void IOHIDQueueRegisterValueAvailableCallback(void *q, IOHIDCallback callback, void *context)
{
    ((queue *)q)->cb = callback;
    ((queue *)q)->ctx = context;
}

EXPORT void IOHIDQueueScheduleWithRunLoop(void *q, const void *runLoop, const void *mode) { (void)runLoop; (void)mode; ((queue *)q)->scheduled = 1; }
EXPORT void IOHIDQueueUnscheduleFromRunLoop(void *q, const void *runLoop, const void *mode) { (void)runLoop; (void)mode; ((queue *)q)->scheduled = 0; }
EXPORT void IOHIDQueueStart(void *q) { ((queue *)q)->started = 1; }
EXPORT void IOHIDQueueStop(void *q) { ((queue *)q)->started = 0; }

/* Hands the oldest value to the caller, or NULL at once: no other thread can fill the queue. */
EXPORT void *IOHIDQueueCopyNextValueWithTimeout(void *queueRef, double timeout)
{
    (void)timeout;
    queue *q = queueRef;
    if (q->count == 0) return NULL;
    hidvalue *v = q->values[q->head];
    q->head = (q->head + 1) % q->depth;
    q->count--;
    return v;
}

/* IOHIDManager: an open, scheduled manager hears of the attached devices that match it. */

EXPORT void *IOHIDManagerCreate(CFAllocatorRef allocator, IOOptionBits options)
{
    (void)allocator;
    (void)options;
    manager *m = cf_new(T_MANAGER, sizeof *m);
    m->devices = CFArrayCreateMutable(NULL, 0, &kCFTypeArrayCallBacks);
    LOCKED(m->next = managers; managers = m);
    return m;
}

EXPORT void IOHIDManagerSetDeviceMatchingMultiple(void *manager_, const void *multiple)
{
    manager *m = manager_;
    if (multiple) CFRetain(multiple);
    if (m->matching) CFRelease(m->matching);
    m->matching = (cfarray *)multiple;
}

EXPORT void IOHIDManagerRegisterDeviceMatchingCallback(void *m, IOHIDDeviceCallback callback, void *context)
{
    ((manager *)m)->match_cb = callback;
    ((manager *)m)->match_ctx = context;
}

EXPORT void IOHIDManagerRegisterDeviceRemovalCallback(void *m, IOHIDDeviceCallback callback, void *context)
{
    ((manager *)m)->remove_cb = callback;
    ((manager *)m)->remove_ctx = context;
}

static CFIndex held_at(const manager *m, const vdev *d)
{
    for (CFIndex i = 0; i < m->devices->n; i++)
        if (((const hiddevice *)m->devices->v[i])->dev == d) return i;
    return -1;
}

static void offer(manager *m, vdev *d)
{
    if (!m->open || !m->scheduled || !d->attached || held_at(m, d) >= 0) return;
    int found = !m->matching;
    for (CFIndex i = 0; m->matching && i < m->matching->n && !found; i++) found = matches(d, m->matching->v[i]);
    if (!found) return;
    hiddevice *h = device_ref(d);
    CFArrayAppendValue(m->devices, h);
    CFRelease(h);
    if (m->match_cb) m->match_cb(m->match_ctx, kIOReturnSuccess, m, h);
}

static void withdraw(manager *m, vdev *d)
{
    CFIndex i = held_at(m, d);
    if (i < 0) return;
    const void *h = CFRetain(m->devices->v[i]);
    cf_array_remove(m->devices, i);
    if (m->open && m->scheduled && m->remove_cb) m->remove_cb(m->remove_ctx, kIOReturnSuccess, m, (void *)h);
    CFRelease(h);
}

static void offer_all(manager *m)
{
    pthread_mutex_lock(&mu);
    for (io_object_t id = 1; id <= nobjs; id++)
        if (io_service(id)) offer(m, io_service(id));
    pthread_mutex_unlock(&mu);
}

/* Calls fn on every live manager; a manager may be released from inside a callback. */
static void each_manager(void (*fn)(manager *, vdev *), vdev *d)
{
    for (manager *m = managers, *next; m; m = next) {
        CFRetain(m);
        fn(m, d);
        next = m->next;
        CFRelease(m);
    }
}

EXPORT void IOHIDManagerScheduleWithRunLoop(void *m, const void *runLoop, const void *mode)
{
    (void)runLoop;
    (void)mode;
    ((manager *)m)->scheduled = 1;
    offer_all(m);
}

EXPORT void IOHIDManagerUnscheduleFromRunLoop(void *m, const void *runLoop, const void *mode)
{
    (void)runLoop;
    (void)mode;
    ((manager *)m)->scheduled = 0;
}

EXPORT IOReturn IOHIDManagerOpen(void *m, IOOptionBits options)
{
    (void)options;
    ((manager *)m)->open = 1;
    offer_all(m);
    return kIOReturnSuccess;
}

EXPORT IOReturn IOHIDManagerClose(void *m, IOOptionBits options)
{
    (void)options;
    ((manager *)m)->open = 0;
    return kIOReturnSuccess;
}

/* Power */

EXPORT IOReturn IOPMAssertionCreateWithDescription(const void *type, const void *name, const void *details,
    const void *reason, const void *bundlePath, double timeout, const void *timeoutAction, uint32_t *assertionID)
{
    (void)details;
    (void)reason;
    (void)bundlePath;
    (void)timeout;
    (void)timeoutAction;
    if (!type || !name) return kIOReturnBadArgument;
    assertions = realloc(assertions, (nassertions + 1) * sizeof *assertions);
    assertions[nassertions++] = *assertionID = ++last_assertion;
    return kIOReturnSuccess;
}

EXPORT IOReturn IOPMAssertionRelease(uint32_t assertionID)
{
    for (int i = 0; i < nassertions; i++) {
        if (assertions[i] != assertionID) continue;
        assertions[i] = assertions[--nassertions];
        return kIOReturnSuccess;
    }
    return kIOReturnNotFound;
}

/* OSServices: activity 0..4 (overall, user, network, disk, idle) counts as a ping; others are paramErr. */
EXPORT int16_t UpdateSystemActivity(uint8_t activity)
{
    if (activity > 4) return -50;
    activity_count++;
    return 0;
}

/* Control functions (not Apple API), called by tests and the example through DllImport("macos_stub"). */

static element *add_element(vdev *d, element *parent, uint32_t type, uint32_t page, uint32_t usage,
    CFIndex min, CFIndex max, uint32_t size)
{
    element *e = cf_new(T_ELEMENT, sizeof *e);
    e->type = type;
    e->page = page;
    e->usage = usage;
    e->min = min;
    e->max = max;
    e->report_size = size;
    e->cookie = (uint32_t)d->elements->n + 1;
    e->parent = parent;
    if (type == 513) e->children = CFArrayCreateMutable(NULL, 0, &kCFTypeArrayCallBacks);
    if (parent) CFArrayAppendValue(parent->children, e);
    CFArrayAppendValue(d->elements, e);
    CFRelease(e);
    return e;
}

/* Attaches a device whose application collection has Generic Desktop usage `usage` (4 joystick,
   5 game pad, 8 multi-axis; anything else is no game controller). It holds `axes` axes from X
   (usage 0x30 on, -32768..32767), a hat if `hat` (0..7, 8 or more is centred) and `buttons`
   buttons (page 9, usages 1..n). With motors > 0 it is an Xbox 360 pad under the 360Controller
   driver with that many force-feedback motors. Returns the device's service id. */
EXPORT io_object_t stub_attach(int vendor_id, int product_id, const char *manufacturer, const char *product,
    const char *transport, int usage, int axes, int hat, int buttons, int motors)
{
    vdev *d = calloc(1, sizeof *d);
    pthread_mutex_lock(&mu);
    d->id = io_add(&d->o, IO_SERVICE);   /* this reference is the registry's, dropped on detach */
    d->attached = 1;
    d->motors = motors;
    d->class_name = motors > 0 ? "Xbox360ControllerClass" : "IOHIDDevice";
    d->elements = CFArrayCreateMutable(NULL, 0, &kCFTypeArrayCallBacks);
    element *top = add_element(d, NULL, 513, 1, usage, 0, 0, 0);
    for (int i = 0; i < axes; i++) add_element(d, top, 1, 1, 0x30 + i, -32768, 32767, 16);
    if (hat) add_element(d, top, 1, 1, 0x39, 0, 7, 4)->null_state = 1;
    for (int i = 0; i < buttons; i++) add_element(d, top, 2, 9, i + 1, 0, 1, 1);
    d->props = CFDictionaryCreateMutable(NULL, 0, &kCFTypeDictionaryKeyCallBacks, &kCFTypeDictionaryValueCallBacks);
    set_string(d->props, "Product", product);
    set_string(d->props, "Manufacturer", manufacturer);
    set_string(d->props, "Transport", transport);
    set_number(d->props, "VendorID", vendor_id);
    set_number(d->props, "ProductID", product_id);
    set_number(d->props, "VersionNumber", 0x100);
    set_number(d->props, "LocationID", (int32_t)(0x14000000u | d->id << 16));
    set_number(d->props, "PrimaryUsagePage", 1);
    set_number(d->props, "PrimaryUsage", usage);
    set_number(d->props, "DeviceUsagePage", 1);
    set_number(d->props, "DeviceUsage", usage);
    set_number(d->props, "MaxInputReportSize", (axes * 16 + (hat ? 4 : 0) + buttons + 7) / 8);
    set_number(d->props, "MaxOutputReportSize", 0);
    each_manager(offer, d);
    pthread_mutex_unlock(&mu);
    return d->id;
}

/* Sets the value of the device's element with that usage: every started queue of an open device
   ref that holds the element gets it, then those queues' callbacks run. Returns how many queues
   got it, or -1 when there is no such device or element. */
EXPORT int stub_set_value(io_object_t device, int usage_page, int usage, long value)
{
    pthread_mutex_lock(&mu);
    vdev *d = io_service(device);
    element *e = NULL;
    for (CFIndex i = 0; d && d->attached && i < d->elements->n && !e; i++) {
        element *x = (element *)d->elements->v[i];
        if (x->type != 513 && x->page == (uint32_t)usage_page && x->usage == (uint32_t)usage) e = x;
    }
    queue **got = NULL;
    int n = e ? 0 : -1;
    for (queue *q = queues; e && q; q = q->next) {
        if (!q->started || !q->dev->open || q->dev->dev != d || !holds(q->elements, e)) continue;
        if (q->count < q->depth) {
            hidvalue *v = cf_new(T_VALUE, sizeof *v);
            v->elem = (element *)CFRetain(e);
            v->value = value;
            q->values[(q->head + q->count++) % q->depth] = v;
        }
        got = realloc(got, (n + 1) * sizeof *got);
        got[n++] = (queue *)CFRetain(q);
    }
    for (int i = 0; i < n; i++) {
        if (got[i]->scheduled && got[i]->cb) got[i]->cb(got[i]->ctx, kIOReturnSuccess, got[i]);
        CFRelease(got[i]);
    }
    free(got);
    pthread_mutex_unlock(&mu);
    return n;
}

/* Gives the device's element with that usage another report size and logical range, as a device
   whose buttons report pressure has; the plug-in reads them when it builds the device. Returns 0,
   or -1 when there is no such device or element. */
EXPORT int stub_set_range(io_object_t device, int usage_page, int usage, int size, long min, long max)
{
    int r = -1;
    pthread_mutex_lock(&mu);
    vdev *d = io_service(device);
    for (CFIndex i = 0; d && i < d->elements->n && r < 0; i++) {
        element *x = (element *)d->elements->v[i];
        if (x->type == 513 || x->page != (uint32_t)usage_page || x->usage != (uint32_t)usage) continue;
        x->report_size = (uint32_t)size;
        x->min = min;
        x->max = max;
        r = 0;
    }
    pthread_mutex_unlock(&mu);
    return r;
}

/* Detaches the device: managers that held it hear of its removal. */
EXPORT void stub_detach(io_object_t device)
{
    pthread_mutex_lock(&mu);
    vdev *d = io_service(device);
    if (d && d->attached) {
        d->attached = 0;
        each_manager(withdraw, d);
        io_release(device);
    }
    pthread_mutex_unlock(&mu);
}

/* The last motor levels (0..255) the 360Controller driver took for the device; returns 0 once the
   device is gone. */
EXPORT int stub_motor_levels(io_object_t device, int *left, int *right)
{
    vdev *d = io_service(device);
    if (!d) return 0;
    *left = d->left;
    *right = d->right;
    return 1;
}

EXPORT int stub_activity_count(void) { return activity_count; }

/* Detaches every device without callbacks and forgets the managers and queues made so far (they
   stay valid until released), the power assertions and the activity count. */
EXPORT void stub_reset(void)
{
    pthread_mutex_lock(&mu);
    managers = NULL;
    queues = NULL;
    for (io_object_t id = 1; id <= nobjs; id++) {
        vdev *d = io_service(id);
        if (d && d->attached) {
            d->attached = 0;
            io_release(id);
        }
    }
    nassertions = 0;
    activity_count = 0;
    pthread_mutex_unlock(&mu);
}

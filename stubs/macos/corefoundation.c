/* Stand-in of the CoreFoundation framework for this project: strings, numbers, arrays, dictionaries and run loops. */
#include <stdlib.h>
#include <string.h>
#include "macos.h"

#define kCFStringEncodingUTF8 0x08000100

static const void *type_retain(CFAllocatorRef allocator, const void *value) { (void)allocator; return CFRetain(value); }
static void type_release(CFAllocatorRef allocator, const void *value) { (void)allocator; CFRelease(value); }
static unsigned char type_equal(const void *a, const void *b) { return (unsigned char)cf_equal(a, b); }

EXPORT const CFArrayCallBacks kCFTypeArrayCallBacks = { 0, type_retain, type_release, NULL, type_equal };
EXPORT const CFDictionaryKeyCallBacks kCFTypeDictionaryKeyCallBacks = { 0, type_retain, type_release, NULL, type_equal };
EXPORT const CFDictionaryValueCallBacks kCFTypeDictionaryValueCallBacks = { 0, type_retain, type_release, NULL, type_equal };
static cfstring default_mode = { { T_STRING, -1 }, "kCFRunLoopDefaultMode" };
EXPORT const void *const kCFRunLoopDefaultMode = &default_mode;

void *cf_new(CFTypeID type, size_t size)
{
    cfobj *o = calloc(1, size);
    o->type = type;
    o->rc = 1;
    return o;
}

int cf_equal(const void *a, const void *b)
{
    const cfobj *x = a, *y = b;
    if (x == y) return 1;
    if (!x || !y || x->type != y->type) return 0;
    if (x->type == T_STRING) return strcmp(((const cfstring *)x)->s, ((const cfstring *)y)->s) == 0;
    if (x->type == T_NUMBER) return ((const cfnumber *)x)->v == ((const cfnumber *)y)->v;
    return 0;
}

EXPORT CFTypeID CFGetTypeID(CFTypeRef cf) { return ((const cfobj *)cf)->type; }

EXPORT CFTypeRef CFRetain(CFTypeRef cf)
{
    cfobj *o = (cfobj *)cf;
    if (o->rc >= 0) __atomic_add_fetch(&o->rc, 1, __ATOMIC_SEQ_CST);
    return cf;
}

EXPORT void CFRelease(CFTypeRef cf)
{
    cfobj *o = (cfobj *)cf;
    if (o->rc < 0 || __atomic_sub_fetch(&o->rc, 1, __ATOMIC_SEQ_CST) > 0) return;
    if (o->type == T_STRING) {
        free((void *)((cfstring *)o)->s);
    } else if (o->type == T_ARRAY) {
        cfarray *a = (cfarray *)o;
        while (a->n > 0) cf_array_remove(a, a->n - 1);
        free(a->v);
    } else if (o->type == T_DICT) {
        cfdict *d = (cfdict *)o;
        for (CFIndex i = 0; i < d->n; i++) {
            if (d->kcb.release) d->kcb.release(NULL, d->k[i]);
            if (d->vcb.release) d->vcb.release(NULL, d->v[i]);
        }
        free(d->k);
        free(d->v);
    } else if (o->type >= T_MANAGER) {
        iokit_free(o);
    }
    free(o);
}

/* Run loops: one per thread, kept for the thread's life. Nothing runs them: the stand-in delivers
   callbacks from its control functions. */
EXPORT const void *CFRunLoopGetCurrent(void)
{
    static _Thread_local cfobj *loop;
    if (!loop) loop = cf_new(T_RUNLOOP, sizeof *loop);
    return loop;
}

/* Strings */

EXPORT CFTypeID CFStringGetTypeID(void) { return T_STRING; }

EXPORT const void *CFStringCreateWithCString(CFAllocatorRef alloc, const char *cStr, CFStringEncoding encoding)
{
    (void)alloc;
    if (encoding != kCFStringEncodingUTF8) return NULL;
    cfstring *s = cf_new(T_STRING, sizeof *s);
    s->s = strdup(cStr);
    return s;
}

/* Decodes UTF-8 into UTF-16 units (into out when it is not NULL) and returns their count. */
static CFIndex utf16(const unsigned char *p, UniChar *out)
{
    CFIndex n = 0;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- > 0 && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) {
            if (out) {
                out[n] = (UniChar)(0xD800 | (c - 0x10000) >> 10);
                out[n + 1] = (UniChar)(0xDC00 | (c & 0x3FF));
            }
            n += 2;
        } else {
            if (out) out[n] = (UniChar)c;
            n++;
        }
    }
    return n;
}

EXPORT CFIndex CFStringGetLength(const void *theString)
{
    return utf16((const unsigned char *)((const cfstring *)theString)->s, NULL);
}

EXPORT void CFStringGetCharacters(const void *theString, CFRange range, UniChar *buffer)
{
    const unsigned char *s = (const unsigned char *)((const cfstring *)theString)->s;
    UniChar *all = malloc((utf16(s, NULL) + 1) * sizeof *all);
    utf16(s, all);
    memcpy(buffer, all + range.location, range.length * sizeof *all);
    free(all);
}

/* Numbers: types 3 (SInt32) and 9 (int) are kept in 4 bytes, type 4 (SInt64) in 8. */

EXPORT CFTypeID CFNumberGetTypeID(void) { return T_NUMBER; }

EXPORT const void *CFNumberCreate(CFAllocatorRef allocator, CFNumberType theType, const void *valuePtr)
{
    (void)allocator;
    int type = (int)theType;
    if (type != 3 && type != 4 && type != 9) return NULL;
    cfnumber *n = cf_new(T_NUMBER, sizeof *n);
    n->type = type;
    n->v = type == 4 ? *(const int64_t *)valuePtr : *(const int32_t *)valuePtr;
    return n;
}

EXPORT CFIndex CFNumberGetByteSize(const void *number) { return ((const cfnumber *)number)->type == 4 ? 8 : 4; }

/* Writes the value as theType and returns 1 when it fits without loss. */
EXPORT int CFNumberGetValue(const void *number, CFNumberType theType, void *valuePtr)
{
    int64_t v = ((const cfnumber *)number)->v;
    int type = (int)theType;
    if (type == 4) {
        *(int64_t *)valuePtr = v;
        return 1;
    }
    if (type != 3 && type != 9) return 0;
    *(int32_t *)valuePtr = (int32_t)v;
    return v == (int32_t)v;
}

/* Arrays */

EXPORT CFTypeID CFArrayGetTypeID(void) { return T_ARRAY; }

EXPORT void *CFArrayCreateMutable(CFAllocatorRef allocator, CFIndex capacity, const CFArrayCallBacks *callBacks)
{
    (void)allocator;
    (void)capacity;
    cfarray *a = cf_new(T_ARRAY, sizeof *a);
    if (callBacks) a->cb = *callBacks;
    return a;
}

EXPORT void CFArrayAppendValue(void *theArray, const void *value)
{
    cfarray *a = theArray;
    if (a->n == a->cap) {
        a->cap = a->cap ? a->cap * 2 : 8;
        a->v = realloc(a->v, a->cap * sizeof *a->v);
    }
    a->v[a->n++] = a->cb.retain ? a->cb.retain(NULL, value) : value;
}

void cf_array_remove(cfarray *a, CFIndex i)
{
    const void *value = a->v[i];
    memmove(a->v + i, a->v + i + 1, (a->n - i - 1) * sizeof *a->v);
    a->n--;
    if (a->cb.release) a->cb.release(NULL, value);
}

EXPORT CFIndex CFArrayGetCount(const void *theArray) { return ((const cfarray *)theArray)->n; }

EXPORT const void *CFArrayGetValueAtIndex(const void *theArray, CFIndex idx) { return ((const cfarray *)theArray)->v[idx]; }

/* Dictionaries: keys are compared with the key callbacks' equal, or by pointer without one. */

EXPORT void *CFDictionaryCreateMutable(CFAllocatorRef allocator, CFIndex capacity,
    const CFDictionaryKeyCallBacks *keyCallBacks, const CFDictionaryValueCallBacks *valueCallBacks)
{
    (void)allocator;
    (void)capacity;
    cfdict *d = cf_new(T_DICT, sizeof *d);
    if (keyCallBacks) d->kcb = *keyCallBacks;
    if (valueCallBacks) d->vcb = *valueCallBacks;
    return d;
}

static CFIndex dict_find(const cfdict *d, const void *key)
{
    for (CFIndex i = 0; i < d->n; i++)
        if (d->k[i] == key || (d->kcb.equal && d->kcb.equal(d->k[i], key))) return i;
    return -1;
}

const void *cf_dict_get(const cfdict *d, const void *key)
{
    CFIndex i = dict_find(d, key);
    return i < 0 ? NULL : d->v[i];
}

EXPORT void CFDictionarySetValue(void *theDict, const void *key, const void *value)
{
    cfdict *d = theDict;
    CFIndex i = dict_find(d, key);
    if (d->vcb.retain) value = d->vcb.retain(NULL, value);
    if (i >= 0) {
        if (d->vcb.release) d->vcb.release(NULL, d->v[i]);
        d->v[i] = value;
        return;
    }
    if (d->n == d->cap) {
        d->cap = d->cap ? d->cap * 2 : 8;
        d->k = realloc(d->k, d->cap * sizeof *d->k);
        d->v = realloc(d->v, d->cap * sizeof *d->v);
    }
    d->k[d->n] = d->kcb.retain ? d->kcb.retain(NULL, key) : key;
    d->v[d->n++] = value;
}

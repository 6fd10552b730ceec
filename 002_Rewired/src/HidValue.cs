/*
 * Holds one IOKit HID value reference and caches the cookie of its element. Every native call is
 * wrapped so that a failure yields 0 or IntPtr.Zero instead of throwing.
 */
using System;

internal struct HidValue {
    private IntPtr valueRef;

    private UInt32 cookie;

    public void SetValueRef(IntPtr valueRef) {
        // Stored first because ElementRef reads this field; the cookie is reset so that a null or
        // failing reference never keeps an old one.
        this.valueRef = valueRef;
        cookie = 0;
        if (valueRef == IntPtr.Zero)
            return;
        IntPtr elementRef = this.ElementRef;
        if (elementRef != IntPtr.Zero) {
            try {
                cookie = (uint)IOKitHidApi.GetElementCookie(elementRef);
            } catch { }
        }
    }

    public void Release() {
        if (valueRef != IntPtr.Zero) {
            try {
                CoreFoundationNative.CFRelease(valueRef);
            } catch { }
            // Cleared so that a second Release does nothing; because this is a struct, only this
            // copy is cleared.
            valueRef = IntPtr.Zero;
        }
    }

    public UInt32 Cookie {
        get {
            return cookie;
        }
    }

    public int IntegerValue {
        get {
            try {
                return (int)IOKitHidApi.IOHIDValueGetIntegerValue(valueRef);
            } catch {
                return 0;
            }
        }
    }

    public IntPtr ElementRef {
        get {
            try {
                return IOKitHidApi.IOHIDValueGetElement(valueRef);
            } catch {
                return IntPtr.Zero;
            }
        }
    }
}

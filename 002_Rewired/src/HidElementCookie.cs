/*
 * Wraps a 32-bit HID element cookie as a value type that compares, hashes and prints by its
 * numeric value, and converts implicitly to and from uint.
 */
using System;

internal struct HidElementCookie {
    private uint value;

    public uint Value {
        get { return this.value; }
    }
    public HidElementCookie(uint cookieUInt) {
        this.value = cookieUInt;
    }

    /// <summary>
    /// Builds the cookie from a native pointer's numeric value, so a pointer holding 5 gives cookie
    /// 5.
    /// </summary>
    public HidElementCookie(IntPtr cookie_ptr) {
        // A null pointer gives cookie 0.
        if(cookie_ptr == IntPtr.Zero) {
            this.value = 0;
            return;
        }
        this.value = (uint)cookie_ptr.ToInt32();
    }

    public override string ToString() {
        return value.ToString();
    }

    public override bool Equals(object obj) {
        // Null and non-cookie objects are never equal.
        if(!(obj is HidElementCookie)) return false;
        return this.value == ((HidElementCookie)obj).value;
    }

    public override int GetHashCode() {
        return this.value.GetHashCode();
    }

    public static bool operator ==(HidElementCookie a, HidElementCookie b) {
        return a.value == b.value;
    }

    public static bool operator !=(HidElementCookie a, HidElementCookie b) {
        return !(a == b);
    }

    public static implicit operator uint(HidElementCookie cookie) {
        return cookie.value;
    }
    public static implicit operator HidElementCookie(uint cookie) {
        return new HidElementCookie(cookie);
    }
}

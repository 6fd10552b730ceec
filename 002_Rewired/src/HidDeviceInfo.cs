/*
 * Builds managed dictionaries that describe an IOKit HID device and its elements.
 * AddDeviceProperties reads a fixed set of device properties through AddStringProperty and
 * AddNumberProperty, which fetch each native property and check its Core Foundation type before
 * converting it. The values are stored as strings or longs under managed keys. BuildElementList
 * turns an array of element references into a list of per-element dictionaries, recursing into
 * collection elements so they nest their children. The methods are static and keep no state; the
 * caller owns the dictionary being filled.
 */
using System;
using Rewired.Utils.Classes.Data;
using System.Collections.Generic;
internal static class HidDeviceInfo
{
    /// <summary>
    /// Every call passes allowEmpty as true, so all twelve keys are added, either with a value or
    /// with "" or 0L. Dictionary.Add throws if a key is already present, so filling the same
    /// dictionary twice fails on the first repeated key.
    /// </summary>
    public static void AddDeviceProperties(IntPtr device, Dictionary<string, object> dictionary)
    {
        if (device == System.IntPtr.Zero)
        {
            throw new System.ArgumentNullException();
        }

        if (dictionary == null)
        {
            throw new System.ArgumentNullException();
        }

        AddStringProperty(device, dictionary, "Product", HidDeviceKeys.Product, true);
        AddStringProperty(device, dictionary, "Manufacturer", HidDeviceKeys.Manufacturer, true);
        AddStringProperty(device, dictionary, "SerialNumber", HidDeviceKeys.SerialNumber, true);
        AddStringProperty(device, dictionary, "Transport", HidDeviceKeys.Transport, true);
        AddNumberProperty(device, dictionary, "VendorID", HidDeviceKeys.VendorID, true);
        AddNumberProperty(device, dictionary, "ProductID", HidDeviceKeys.ProductID, true);
        AddNumberProperty(device, dictionary, "VersionNumber", HidDeviceKeys.VersionNumber, true);
        AddNumberProperty(device, dictionary, "LocationID", HidDeviceKeys.LocationID, true);
        AddNumberProperty(device, dictionary, "PrimaryUsagePage", HidDeviceKeys.PrimaryUsagePage, true);
        AddNumberProperty(device, dictionary, "PrimaryUsage", HidDeviceKeys.PrimaryUsage, true);
        AddNumberProperty(device, dictionary, "MaxInputReportSize", HidDeviceKeys.MaxInputReportSize, true);
        AddNumberProperty(device, dictionary, "MaxOutputReportSize", HidDeviceKeys.MaxOutputReportSize, true);
    }

    /// <summary>
    /// Returns null only for a null array; otherwise returns a list, which may be empty. With
    /// includeChildren false, only parentless elements are listed at the top level, and nested
    /// elements appear instead under their collection's "Elements" entry.
    /// </summary>
    public static List<object> BuildElementList(IntPtr[] elementRefArray, bool includeChildren)
    {
        if (elementRefArray == null)
        {
            return null;
        }
        List<object> list = new List<object>();
        for (int i = 0; i < elementRefArray.Length; i++)
        {
            IntPtr elementRef = elementRefArray[i];
            // Zero pointers and references that are not HID elements are skipped before any
            // element call is made on them.
            if (!(elementRef == System.IntPtr.Zero) && CoreFoundationNative.CFGetTypeID(elementRef) == IOKitHidApi.IOHIDElementGetTypeID())
            {
                bool hasParent = IOKitHidApi.IOHIDElementGetParent(elementRef) != System.IntPtr.Zero;
                if (includeChildren || !hasParent)
                {
                    uint usagePage = IOKitHidApi.IOHIDElementGetUsagePage(elementRef);
                    uint usage = IOKitHidApi.IOHIDElementGetUsage(elementRef);
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    dictionary.Add("UsagePage", usagePage);
                    dictionary.Add("Usage", usage);
                    dictionary.Add("ElementCookie", IOKitHidApi.GetElementCookie(elementRef).Value);
                    dictionary.Add("ElementRefPtr", elementRef);
                    dictionary.Add("Name", NativeDictionaryBridge.ToManagedString(IOKitHidApi.IOHIDElementGetName(elementRef)));
                    dictionary.Add("HasNullState", IOKitHidApi.IOHIDElementHasNullState(elementRef));
                    dictionary.Add("IsArray", IOKitHidApi.IOHIDElementIsArray(elementRef));
                    dictionary.Add("IsRelative", IOKitHidApi.IOHIDElementIsRelative(elementRef));
                    dictionary.Add("IsWrapping", IOKitHidApi.IOHIDElementIsWrapping(elementRef));
                    dictionary.Add("ReportSize", IOKitHidApi.IOHIDElementGetReportSize(elementRef));
                    // Both logical bounds are boxed as long, so readers can unbox "Max" and "Min"
                    // as the same type.
                    dictionary.Add("Max", (long)IOKitHidApi.IOHIDElementGetLogicalMax(elementRef));
                    dictionary.Add("Min", (long)IOKitHidApi.IOHIDElementGetLogicalMin(elementRef));
                    // Collection elements get an "Elements" list of their children. Each child
                    // has a parent, so the recursion passes true; each child array holds only
                    // direct children, so nothing is listed twice.
                    if (IOKitHidApi.IOHIDElementGetType(elementRef) == HidDeviceKeys.ElementType.Collection)
                    {
                        IntPtr[] childRefs = NativeDictionaryBridge.ToPointerArray(IOKitHidApi.IOHIDElementGetChildren(elementRef));
                        List<object> children = BuildElementList(childRefs, true);
                        // If the child array converts to null, the collection is still added
                        // below, but without an "Elements" key; the continue stops it being added
                        // a second time.
                        if (children != null)
                        {
                            dictionary.Add("Elements", children);
                            list.Add(dictionary);
                            continue;
                        }
                    }
                    list.Add(dictionary);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Looks up one device property and stores it as a managed string. A missing property, or one
    /// that is not a CFString, adds "" when allowEmpty is set and adds nothing otherwise; for
    /// example, a device with no transport property gets "Transport" mapped to "".
    /// </summary>
    public static void AddStringProperty(IntPtr device, Dictionary<string, object> dictionary, string key, CfStringKey propertyKey, bool allowEmpty = false)
    {
        if (device == System.IntPtr.Zero)
        {
            throw new System.ArgumentNullException();
        }

        if (dictionary == null)
        {
            throw new System.ArgumentNullException();
        }

        if (key == null)
        {
            throw new System.ArgumentNullException();
        }

        // An empty key is rejected with the same exception as a null key.
        if (key == string.Empty)
        {
            throw new System.ArgumentNullException();
        }

        if (propertyKey == null)
        {
            throw new System.ArgumentNullException();
        }

        // Compares the key's handle, so a key wrapping a zero handle is rejected as well as a null
        // key object.
        if (propertyKey == System.IntPtr.Zero)
        {
            throw new System.ArgumentNullException();
        }

        IntPtr property = IOKitHidApi.IOHIDDeviceGetProperty(device, propertyKey);
        if (property == System.IntPtr.Zero)
        {
            if (allowEmpty)
            {
                dictionary.Add(key, string.Empty);
            }
            return;
        }

        // Guards against a property of another Core Foundation type, such as a number, being read
        // as a string.
        if (CoreFoundationNative.CFGetTypeID(property) != CfStringKey.CFStringGetTypeID())
        {
            if (allowEmpty)
            {
                dictionary.Add(key, string.Empty);
            }
            return;
        }

        dictionary.Add(key, CfStringKey.ToManagedString(property));
    }

    /// <summary>
    /// Looks up one device property and stores it as a long. A missing property, or one that is not
    /// a CFNumber, adds 0L when allowEmpty is set and adds nothing otherwise.
    /// </summary>
    public static void AddNumberProperty(IntPtr device, Dictionary<string, object> dictionary, string key, CfStringKey propertyKey, bool allowEmpty = false)
    {
        if (device == System.IntPtr.Zero)
        {
            throw new System.ArgumentNullException();
        }

        if (dictionary == null)
        {
            throw new System.ArgumentNullException();
        }

        if (key == null)
        {
            throw new System.ArgumentNullException();
        }

        if (key == string.Empty)
        {
            throw new System.ArgumentNullException();
        }

        if (propertyKey == null)
        {
            throw new System.ArgumentNullException();
        }

        if (propertyKey == System.IntPtr.Zero)
        {
            throw new System.ArgumentNullException();
        }

        IntPtr property = IOKitHidApi.IOHIDDeviceGetProperty(device, propertyKey);
        if (property == System.IntPtr.Zero)
        {
            if (allowEmpty)
            {
                dictionary.Add(key, 0L);
            }

            return;
        }

        if (CoreFoundationNative.CFGetTypeID(property) != CoreFoundationNative.CFNumberGetTypeID())
        {
            if (allowEmpty)
            {
                dictionary.Add(key, 0L);
            }

            return;
        }

        // Only 4-byte and 8-byte numbers are read. A 4-byte number holding 5 is widened and stored
        // as 5L. Any other size throws before this key is added, but keys added by earlier calls
        // in AddDeviceProperties remain in the dictionary.
        long byteSize = (long)CoreFoundationNative.CFNumberGetByteSize(property);
        long value = 0L;
        if (byteSize == 4L)
        {
            value = CoreFoundationNative.CFNumberGetInt32(property);
        }
        else
        {
            if (byteSize != 8L)
            {
                throw new Exception("Unexpected number of bytes in CFNumber: " + byteSize);
            }

            value = CoreFoundationNative.CFNumberGetInt64(property);
        }

        dictionary.Add(key, value);
    }
}

using System;
using Rewired.Utils.Classes.Data;
using System.Collections.Generic;
internal static class HidDeviceInfo
{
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

        // Every property is added with allowEmpty set, so each of these twelve keys is always
        // present afterwards, as an empty string or 0 when the device lacks it.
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
    /// Returns null only for a null array. Null refs and refs that are not IOHIDElement objects are
    /// skipped silently.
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
            IntPtr intPtr = elementRefArray[i];
            if (!(intPtr == System.IntPtr.Zero) && (int)CoreFoundationNative.CFGetTypeID(intPtr) == (int)IOKitHidApi.IOHIDElementGetTypeID())
            {
                // An element with a parent is a child. With includeChildren false only top-level
                // elements are listed, so nested elements are not listed twice.
                bool flag = IOKitHidApi.IOHIDElementGetParent(intPtr) != System.IntPtr.Zero;
                if (includeChildren || !flag)
                {
                    uint usagePage = IOKitHidApi.IOHIDElementGetUsagePage(intPtr);
                    uint usage = IOKitHidApi.IOHIDElementGetUsage(intPtr);
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    dictionary.Add("UsagePage", usagePage);
                    dictionary.Add("Usage", usage);
                    dictionary.Add("ElementCookie", IOKitHidApi.GetElementCookie(intPtr).Value);
                    dictionary.Add("ElementRefPtr", intPtr);
                    dictionary.Add("Name", NativeDictionaryBridge.ToManagedString(IOKitHidApi.IOHIDElementGetName(intPtr)));
                    dictionary.Add("HasNullState", IOKitHidApi.IOHIDElementHasNullState(intPtr));
                    dictionary.Add("IsArray", IOKitHidApi.IOHIDElementIsArray(intPtr));
                    dictionary.Add("IsRelative", IOKitHidApi.IOHIDElementIsRelative(intPtr));
                    dictionary.Add("IsWrapping", IOKitHidApi.IOHIDElementIsWrapping(intPtr));
                    dictionary.Add("ReportSize", IOKitHidApi.IOHIDElementGetReportSize(intPtr));
                    dictionary.Add("Max", (long)IOKitHidApi.IOHIDElementGetLogicalMax(intPtr));
                    dictionary.Add("Min", (long)IOKitHidApi.IOHIDElementGetLogicalMin(intPtr));
                    // Collection elements get an "Elements" list of their children. Each child
                    // has a parent, so the recursion passes true; each child array holds only
                    // direct children, so nothing is listed twice.
                    if (IOKitHidApi.IOHIDElementGetType(intPtr) == HidDeviceKeys.ElementType.Collection)
                    {
                        IntPtr[] elementRefArray2 = NativeDictionaryBridge.ToPointerArray(IOKitHidApi.IOHIDElementGetChildren(intPtr));
                        List<object> list2 = BuildElementList(elementRefArray2, true);
                        // If the children array comes back null, the collection is still added,
                        // just without an "Elements" key.
                        if (list2 != null)
                        {
                            dictionary.Add("Elements", list2);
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
    /// Adds key as a string taken from the device property. A missing or non-string property adds
    /// an empty string when allowEmpty is set, otherwise nothing. Dictionary.Add throws if key is
    /// already present.
    /// </summary>
    public static void AddStringProperty(IntPtr device, Dictionary<string, object> dictionary, string key, CfStringKey cfTypeRef, bool allowEmpty = false)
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

        // An empty key is rejected with the same exception type as a null one.
        if (key == string.Empty)
        {
            throw new System.ArgumentNullException();
        }

        if (cfTypeRef == null)
        {
            throw new System.ArgumentNullException();
        }

        if ((nint)cfTypeRef == System.IntPtr.Zero)
        {
            throw new System.ArgumentNullException();
        }

        IntPtr property = IOKitHidApi.IOHIDDeviceGetProperty(device, (nint)cfTypeRef);
        if (property == System.IntPtr.Zero)
        {
            if (allowEmpty)
            {
                dictionary.Add(key, string.Empty);
            }
            return;
        }

        // The property is a generic CF object, so its type is checked before it is read as a
        // string.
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
    /// Like AddStringProperty, but stores a long, with 0L as the empty value.
    /// </summary>
    public static void AddNumberProperty(IntPtr device, Dictionary<string, object> dictionary, string key, CfStringKey cfTypeRef, bool allowEmpty = false)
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

        if (cfTypeRef == null)
        {
            throw new System.ArgumentNullException();
        }

        if ((nint)cfTypeRef == System.IntPtr.Zero)
        {
            throw new System.ArgumentNullException();
        }

        IntPtr property = IOKitHidApi.IOHIDDeviceGetProperty(device, (nint)cfTypeRef);
        if (property == System.IntPtr.Zero)
        {
            if (allowEmpty)
            {
                dictionary.Add(key, 0L);
            }

            return;
        }

        if ((int)CoreFoundationNative.CFGetTypeID(property) != (int)CoreFoundationNative.CFNumberGetTypeID())
        {
            if (allowEmpty)
            {
                dictionary.Add(key, 0L);
            }

            return;
        }

        // Only 4- and 8-byte CFNumbers are read. A 4-byte value widens to long, so 0xFFFFFFFF as a
        // 32-bit signed value becomes -1L. Any other size throws instead of guessing a width.
        long num = (long)CoreFoundationNative.CFNumberGetByteSize(property);
        long num2 = 0L;
        if (num == 4L)
        {
            num2 = CoreFoundationNative.CFNumberGetInt32(property);
        }
        else
        {
            if (num != 8L)
            {
                throw new Exception("Unexpected number of bytes in CFNumber: " + num);
            }

            num2 = CoreFoundationNative.CFNumberGetInt64(property);
        }

        dictionary.Add(key, num2);
    }
}

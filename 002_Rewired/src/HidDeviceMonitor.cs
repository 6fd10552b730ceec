/*
 * Watches for joysticks, gamepads and multi-axis controllers through the IOKit HID manager and
 * forwards attach, detach and value polling to a JoystickManager. The constructor registers the
 * instance with ObjectInstanceTracker, builds the JoystickManager, then sets up the native
 * manager. Native callbacks get the tracker id as their context, so static handlers can find the
 * live instance. Dispose tears down the JoystickManager first and the native manager second.
 * Values are pulled by PollDevices unless async update is on.
 */
using Rewired.Utils.Attributes;
using System;

internal sealed class HidDeviceMonitor : IDisposable
{
    /// <summary>
    /// Static, so every constructor overwrites it and the most recently built monitor decides
    /// AsyncUpdateEnabled for all instances.
    /// </summary>
    private static bool __s_updateAsync;
    private bool __initialized;
    private JoystickManager __joystickManager;
    private bool __useCustomDrivers;
    /// <summary>
    /// Tracker id, passed to IOKit as the callback context so the static handlers can look this
    /// instance up again.
    /// </summary>
    private readonly uint __instanceId;
    /// <summary>
    /// Held in fields so the delegates stay reachable for as long as native code holds the function
    /// pointers made from them.
    /// </summary>
    private DeviceMatchedCallback __deviceMatchingCallback;
    private DeviceRemovedCallback __deviceRemovalCallback;
    private bool __isDisposed;
    public static bool AsyncUpdateEnabled { get { return __s_updateAsync; } }
    public static bool Is64BitProcess { get { return IntPtr.Size == 8; } }
    /// <summary>
    /// Owned IOHIDManager reference; released and reset to zero in __DisposeCore.
    /// </summary>
    private nint __hidManager = IntPtr.Zero;
    /// <summary>
    /// Run loop retained in __Initialize so it can be unscheduled and released on teardown.
    /// </summary>
    private nint __runLoop = IntPtr.Zero;
    /// <summary>
    /// The JoystickManager is created before __Initialize because the native callbacks dereference
    /// it as soon as they are registered.
    /// </summary>
    public HidDeviceMonitor(bool updateAsync, bool useCustomDrivers, ElementValueChangedHandler elementChangedCallback, AttachedCallback attachedCallback, DetachedCallback detachedCallback)
    {
        __instanceId = Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.Register(this);
        __useCustomDrivers = useCustomDrivers;
        __s_updateAsync = updateAsync;
        __joystickManager = new JoystickManager(__useCustomDrivers, elementChangedCallback, attachedCallback, detachedCallback);
        __Initialize();
    }
    public void Dispose()
    {
        __Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Repeated calls return early through __isDisposed. The finalizer passes false, which skips
    /// tracker unregistration but still frees the joystick and native resources.
    /// </summary>
    private void __Dispose(bool disposing)
    {
        if (__isDisposed) return;
        if (disposing)
        {
            Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.Unregister(__instanceId);
        }
        // The joystick manager is disposed before the native manager, and it is nulled so
        // GetDeviceCount returns 0 afterwards.
        if (__joystickManager != null)
        {
            __joystickManager.Dispose();
            __joystickManager = null;
        }
        __DisposeCore();
        __isDisposed = true;
    }
    ~HidDeviceMonitor()
    {
        __Dispose(false);
    }
    /// <summary>
    /// Rescans joysticks, then reports the new count.
    /// </summary>
    public int RefreshDeviceCount()
    {
        __joystickManager.RefreshJoysticks();
        return GetDeviceCount();
    }
    public int GetDeviceCount()
    {
        if (__joystickManager == null) return 0;
        return __joystickManager.JoystickCount;
    }
    public HidDevice[] GetDevices()
    {
        // A null joystick list becomes an empty array, so callers never get null here.
        return __joystickManager.Joysticks ?? new HidDevice[0];
    }
    public void PollDevices()
    {
        // With async update enabled this call does nothing.
        if (!AsyncUpdateEnabled) ForceRefresh();
    }
    public void ForceRefresh()
    {
        __joystickManager.UpdateAllValues();
    }
    /// <summary>
    /// Runs once per instance. If one matching dictionary fails, it is logged and skipped while the
    /// rest are still added. The manager then reports a device that matches any dictionary in the
    /// array.
    /// </summary>
    private void __Initialize()
    {
        if (__initialized) return;
        nint multiple = IntPtr.Zero, dictionary = IntPtr.Zero;
        __hidManager = IOKitHidApi.IOHIDManagerCreate(CoreFoundationNative.kCFAllocatorDefault, IOKitHidApi.NoOptions);
        multiple = CoreFoundationNative.CFArrayCreateMutable(CoreFoundationNative.kCFAllocatorDefault, (CoreFoundationIndex)0, CoreFoundationNative.kCFTypeArrayCallBacks);
        if (multiple != IntPtr.Zero)
        {
            // Generic Desktop usage page 1 with usage 4, the joystick usage in the HID usage
            // tables, as the log message below also names it.
            dictionary = __CreateDeviceMatchingDictionary(1u, 4u);
            if (dictionary != IntPtr.Zero)
            {
                // The array was created with kCFTypeArrayCallBacks, so it retains the dictionary
                // and the local reference can be released right away.
                CoreFoundationNative.CFArrayAppendValue(multiple, dictionary);
                CoreFoundationNative.CFRelease(dictionary);
            }
            else
            {
                Rewired.Logger.LogError("Failed to create joystick dictionary.");
            }
            // Usage 5 on the same page is the gamepad usage.
            dictionary = __CreateDeviceMatchingDictionary(1u, 5u);
            if (dictionary != IntPtr.Zero)
            {
                CoreFoundationNative.CFArrayAppendValue(multiple, dictionary);
                CoreFoundationNative.CFRelease(dictionary);
            }
            else
            {
                Rewired.Logger.LogError("Failed to create gamepad dictionary.");
            }
            // Usage 8 on the same page is the multi-axis controller usage.
            dictionary = __CreateDeviceMatchingDictionary(1u, 8u);
            if (dictionary != IntPtr.Zero)
            {
                CoreFoundationNative.CFArrayAppendValue(multiple, dictionary);
                CoreFoundationNative.CFRelease(dictionary);
            }
            else
            {
                Rewired.Logger.LogError("Failed to create multi-axis controller dictionary.");
            }
            GC.KeepAlive(dictionary);
        }
        else
        {
            Rewired.Logger.LogError("Failed to create array.");
        }
        IOKitHidApi.IOHIDManagerSetDeviceMatchingMultiple(__hidManager, multiple);
        GC.KeepAlive(multiple);
        // The local reference to the array is dropped once it has been handed to the manager.
        CoreFoundationNative.CFRelease(multiple);
        __deviceMatchingCallback = __HandleDeviceMatchingCallback;
        __deviceRemovalCallback = __HandleDeviceRemovalCallback;
        // The tracker id is packed into an IntPtr and comes back as inContext in the handler.
        IOKitHidApi.IOHIDManagerRegisterDeviceMatchingCallback(__hidManager, System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(__deviceMatchingCallback), new IntPtr((int)__instanceId));
        IOKitHidApi.IOHIDManagerRegisterDeviceRemovalCallback(__hidManager, System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(__deviceRemovalCallback), new IntPtr((int)__instanceId));
        // CFRunLoopGetCurrent returns an unowned reference, so it is retained here. Callbacks are
        // delivered on the run loop of the thread that constructed the monitor.
        __runLoop = CoreFoundationNative.CFRetain(CoreFoundationNative.CFRunLoopGetCurrent());
        IOKitHidApi.IOHIDManagerScheduleWithRunLoop(__hidManager, __runLoop, CoreFoundationNative.kCFRunLoopDefaultMode);
        // Opening comes last, after matching criteria, callbacks and run loop scheduling are all
        // in place.
        IOKitHidApi.IOHIDManagerOpen(__hidManager, IOKitHidApi.NoOptions);
        __initialized = true;
    }
    private void __DisposeCore()
    {
        // Skipped if __Initialize never ran or teardown already happened, since __initialized is
        // cleared at the end.
        if (!__initialized) return;
        // The manager is closed and both callbacks are cleared before unscheduling and releasing.
        // This way no callback arrives while the HID manager or joystick manager is being torn down.
        IOKitHidApi.IOHIDManagerClose(__hidManager, IOKitHidApi.NoOptions);
        IOKitHidApi.IOHIDManagerRegisterDeviceMatchingCallback(__hidManager, IntPtr.Zero, IntPtr.Zero);
        IOKitHidApi.IOHIDManagerRegisterDeviceRemovalCallback(__hidManager, IntPtr.Zero, IntPtr.Zero);
        IOKitHidApi.IOHIDManagerUnscheduleFromRunLoop(__hidManager, __runLoop, CoreFoundationNative.kCFRunLoopDefaultMode);
        CoreFoundationNative.CFRelease(__runLoop);
        CoreFoundationNative.CFRelease(__hidManager);
        __hidManager = IntPtr.Zero;
        __initialized = false;
    }
    [MonoPInvokeCallback(typeof(DeviceMatchedCallback))]
    private static void __HandleDeviceMatchingCallback(IntPtr inContext, int inResult, nint inSender, nint inIOHIDDeviceRef)
    {
        HidDeviceMonitor instance;
        if (!Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.TryGetInstance<HidDeviceMonitor>((uint)inContext.ToInt32(), out instance))
        {
            return;
        }
        instance.__joystickManager.InvokeAttached();
    }
    [MonoPInvokeCallback(typeof(DeviceRemovedCallback))]
    private static void __HandleDeviceRemovalCallback(IntPtr inContext, int inResult, nint inSender, nint inIOHIDDeviceRef)
    {
        HidDeviceMonitor instance;
        if (!Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.TryGetInstance<HidDeviceMonitor>((uint)inContext.ToInt32(), out instance))
        {
            return;
        }
        instance.__joystickManager.InvokeDetached();
    }
    /// <summary>
    /// Returns an owned mutable dictionary that the caller must release. For example, (1, 5) yields
    /// {DeviceUsagePage: 1, DeviceUsage: 5}. If creation fails it returns zero after logging.
    /// </summary>
    private nint __CreateDeviceMatchingDictionary(uint usagePage, uint usage)
    {
        nint usagePageValue = IntPtr.Zero, usageValue = IntPtr.Zero;
        nint ret = CoreFoundationNative.CFDictionaryCreateMutable(CoreFoundationNative.kCFAllocatorDefault, (CoreFoundationIndex)0, CoreFoundationNative.kCFTypeDictionaryKeyCallBacks, CoreFoundationNative.kCFTypeDictionaryValueCallBacks);
        // Pinned so CFNumberCreate can read each uint through a stable address; kCFNumberIntType
        // reads it as a 32-bit int.
        var pinnedUsagePage = System.Runtime.InteropServices.GCHandle.Alloc(usagePage, System.Runtime.InteropServices.GCHandleType.Pinned);
        var pinnedUsage = System.Runtime.InteropServices.GCHandle.Alloc(usage, System.Runtime.InteropServices.GCHandleType.Pinned);
        nint usagePagePtr = pinnedUsagePage.AddrOfPinnedObject();
        nint usagePtr = pinnedUsage.AddrOfPinnedObject();
        if (ret != IntPtr.Zero)
        {
            // A zero usage page adds no keys at all. The usage key is added only after the page
            // key, so a usage never appears without its page.
            if (usagePage > 0)
            {
                usagePageValue = CoreFoundationNative.CFNumberCreate(CoreFoundationNative.kCFAllocatorDefault, CoreFoundationNative.kCFNumberIntType, usagePagePtr);
                if (usagePageValue != IntPtr.Zero)
                {
                    // Dictionary value callbacks retain the number, so the local reference is
                    // released just after.
                    CoreFoundationNative.CFDictionarySetValue(ret, HidDeviceKeys.DeviceUsagePage, usagePageValue);
                    CoreFoundationNative.CFRelease(usagePageValue);
                    if (usage > 0)
                    {
                        usageValue = CoreFoundationNative.CFNumberCreate(CoreFoundationNative.kCFAllocatorDefault, CoreFoundationNative.kCFNumberIntType, usagePtr);
                        if (usageValue != IntPtr.Zero)
                        {
                            CoreFoundationNative.CFDictionarySetValue(ret, HidDeviceKeys.DeviceUsage, usageValue);
                            CoreFoundationNative.CFRelease(usageValue);
                        }
                        else
                        {
                            Rewired.Logger.LogError("CFNumberCreate(usage) failed.");
                        }
                    }
                }
                else
                {
                    Rewired.Logger.LogError("CFNumberCreate(usage page) failed.");
                }
            }
        }
        else
        {
            Rewired.Logger.LogError("CFDictionaryCreateMutable failed.");
        }
        // The handles can be freed here because CFNumberCreate has already copied the values.
        pinnedUsagePage.Free();
        pinnedUsage.Free();
        GC.KeepAlive(usagePagePtr);
        GC.KeepAlive(usagePtr);
        usagePagePtr = IntPtr.Zero;
        usagePtr = IntPtr.Zero;
        return ret;
    }
    /// <summary>
    /// Cdecl signature matching IOKit's device callback: context, result code, sender, device
    /// reference.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    private delegate void DeviceRemovedCallback(nint inContext, int inResult, nint inSender, nint inIOHIDDeviceRef);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    private delegate void DeviceMatchedCallback(nint inContext, int inResult, nint inSender, nint inIOHIDDeviceRef);
}

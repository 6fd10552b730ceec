/*
 * Declares the platform-invoke bindings for the IOKit HID functions that work with devices,
 * elements, managers, queues and values. It also defines the native callback delegate types and
 * small option enums, and provides helpers that read and write integer device properties as
 * CFNumbers. The property helpers let a queue handle be stored on a device and read back later:
 * AttachQueue writes it through SetLongProperty or SetUintProperty, and GetAttachedQueue reads it
 * through the matching TryGet helper. Both sides choose the 64-bit or 32-bit path from
 * HidDeviceMonitor.Is64BitProcess, so a handle is read back with the same width it was written
 * with.
 */
using System;
using System.Runtime.InteropServices;
using Rewired;

/// <summary>
/// Stateless: the only members are native bindings, constants, nested types and static helpers, so
/// nothing here depends on call order apart from what IOKit itself requires.
/// </summary>
internal static class IOKitHidApi {
    /// <summary>
    /// Passed as the uint options argument of the open, close, create and copy calls when no flag
    /// is wanted.
    /// </summary>
    public const uint NoOptions = 0u;
    /// <summary>
    /// Every DllImport below binds by absolute path to the IOKit framework binary, so these
    /// bindings resolve only where that framework exists.
    /// </summary>
    private const string IOKitLibrary = "/System/Library/Frameworks/IOKit.framework/IOKit";
    /// <summary>
    /// Property key under which AttachQueue stores a queue handle on a device and GetAttachedQueue
    /// reads it back. Both sides must use this same string, or the read finds nothing and yields
    /// IntPtr.Zero.
    /// </summary>
    public const string QueueRefKey = "DeviceQueueRef";
    /// <summary>
    /// Compared against CFGetTypeID of a handle in TryGetUintProperty and TryGetLongProperty, which
    /// read properties only when the handle really is an IOHIDDevice.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceGetTypeID", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern CoreFoundationTypeId IOHIDDeviceGetTypeID();
    /// <summary>
    /// The service argument is a uint handle to an IOKit service; by the Core Foundation Create
    /// rule the returned device reference belongs to the caller, who must release it.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceCreate", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDDeviceCreate(System.IntPtr allocator, uint service);
    /// <summary>
    /// Returns an IOReturn code, where 0 means success; options takes NoOptions or a DeviceFlag
    /// value cast to uint.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceOpen", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceOpen(System.IntPtr device, uint options);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceClose", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceClose(System.IntPtr device, uint options);
    /// <summary>
    /// By the Core Foundation Get rule, the returned property is not owned by the caller and must
    /// not be released; a zero result means the key has no value.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceGetProperty", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDDeviceGetProperty(System.IntPtr device, System.IntPtr key);
    /// <summary>
    /// The bool result reports whether the device accepted the property; SetUintProperty and
    /// SetLongProperty ignore it.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceSetProperty", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern bool IOHIDDeviceSetProperty(System.IntPtr device, System.IntPtr key, System.IntPtr property);
    /// <summary>
    /// By the Copy rule, the returned array of elements is owned by the caller and must be
    /// released; the matching dictionary narrows which elements are returned.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceCopyMatchingElements", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDDeviceCopyMatchingElements(System.IntPtr device, System.IntPtr matching, uint options);
    /// <summary>
    /// Callbacks registered on the device are delivered on the given run loop in the given mode;
    /// the same pair has to be passed to IOHIDDeviceUnscheduleFromRunLoop.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceScheduleWithRunLoop", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDDeviceScheduleWithRunLoop(System.IntPtr device, System.IntPtr runLoop, System.IntPtr runLoopMode);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceUnscheduleFromRunLoop", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDDeviceUnscheduleFromRunLoop(System.IntPtr device, System.IntPtr runLoop, System.IntPtr runLoopMode);
    /// <summary>
    /// The delegate is marshaled to a native function pointer that stays valid only while the
    /// managed delegate is alive, so the caller must keep a reference to it for as long as the
    /// device may call back.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceRegisterRemovalCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDDeviceRegisterRemovalCallback(System.IntPtr device, IOKitHidApi.RemovalCallback callback, System.IntPtr context);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceRegisterInputValueCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDDeviceRegisterInputValueCallback(System.IntPtr device, IOKitHidApi.ValueCallback callback, System.IntPtr context);
    /// <summary>
    /// report points to unmanaged memory of reportLength bytes that the device fills before each
    /// callback, so it has to stay allocated, along with the delegate, while the callback is
    /// registered.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceRegisterInputReportCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDDeviceRegisterInputReportCallback(System.IntPtr device, System.IntPtr report, CoreFoundationIndex reportLength, IOKitHidApi.ReportCallback callback, System.IntPtr context);
    /// <summary>
    /// Limits which element values reach the input value callback;
    /// IOHIDDeviceSetInputValueMatchingMultiple takes an array of such dictionaries.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceSetInputValueMatching", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDDeviceSetInputValueMatching(System.IntPtr device, System.IntPtr matching);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceSetInputValueMatchingMultiple", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDDeviceSetInputValueMatchingMultiple(System.IntPtr device, System.IntPtr multiple);
    /// <summary>
    /// Returns an IOReturn code; element and value are HID object handles.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceSetValue", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceSetValue(System.IntPtr device, System.IntPtr element, System.IntPtr value);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceSetValueMultiple", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceSetValueMultiple(System.IntPtr device, System.IntPtr multiple);
    /// <summary>
    /// timeout is a double in seconds, and the callback's context argument receives the context
    /// pointer passed here.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceSetValueWithCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceSetValueWithCallback(System.IntPtr device, System.IntPtr element, System.IntPtr value, double timeout, IOKitHidApi.ValueCallback callback, System.IntPtr context);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceSetValueMultipleWithCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceSetValueMultipleWithCallback(System.IntPtr device, System.IntPtr multiple, double timeout, IOKitHidApi.MultipleValueCallback callback, System.IntPtr context);
    /// <summary>
    /// The value written to pValue is obtained under the Get rule, so it is not owned by the
    /// caller; the Copy variants below hand ownership of pMultiple to the caller.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceGetValue", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceGetValue(System.IntPtr device, System.IntPtr element, out System.IntPtr pValue);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceCopyValueMultiple", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceCopyValueMultiple(System.IntPtr device, System.IntPtr elements, out System.IntPtr pMultiple);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceGetValueWithCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceGetValueWithCallback(System.IntPtr device, System.IntPtr element, out System.IntPtr pValue, double timeout, IOKitHidApi.ValueCallback callback, System.IntPtr context);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceCopyValueMultipleWithCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceCopyValueMultipleWithCallback(System.IntPtr device, System.IntPtr elements, out System.IntPtr pMultiple, double timeout, IOKitHidApi.MultipleValueCallback callback, System.IntPtr context);
    /// <summary>
    /// reportType selects the kind of report from HidDeviceKeys.ReportType, and report/reportLength
    /// describe an unmanaged buffer of the outgoing bytes.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceSetReport", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceSetReport(System.IntPtr device, HidDeviceKeys.ReportType reportType, CoreFoundationIndex reportID, System.IntPtr report, CoreFoundationIndex reportLength);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceSetReportWithCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceSetReportWithCallback(System.IntPtr device, HidDeviceKeys.ReportType reportType, CoreFoundationIndex reportID, System.IntPtr report, CoreFoundationIndex reportLength, double timeout, IOKitHidApi.ReportCallback callback, System.IntPtr context);
    /// <summary>
    /// On entry the caller's buffer is report; the native side writes the number of bytes actually
    /// read into pReportLength.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceGetReport", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceGetReport(System.IntPtr device, HidDeviceKeys.ReportType reportType, CoreFoundationIndex reportID, System.IntPtr report, out CoreFoundationIndex pReportLength);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDDeviceGetReportWithCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDDeviceGetReportWithCallback(System.IntPtr device, HidDeviceKeys.ReportType reportType, CoreFoundationIndex reportID, System.IntPtr report, out CoreFoundationIndex pReportLength, double timeout, IOKitHidApi.ReportCallback callback, System.IntPtr context);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetTypeID", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern CoreFoundationTypeId IOHIDElementGetTypeID();
    /// <summary>
    /// By the Create rule, the caller owns the returned element reference.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementCreateWithDictionary", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDElementCreateWithDictionary(System.IntPtr allocator, System.IntPtr dictionary);
    /// <summary>
    /// The Get calls from here down return handles that the caller does not own.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetDevice", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDElementGetDevice(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetParent", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDElementGetParent(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetChildren", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDElementGetChildren(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementAttach", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDElementAttach(System.IntPtr element, System.IntPtr toAttach);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementDetach", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDElementDetach(System.IntPtr element, System.IntPtr toDetach);
    /// <summary>
    /// Returns an array the caller owns under the Copy rule.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementCopyAttached", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDElementCopyAttached(System.IntPtr element);
    /// <summary>
    /// Binds the same native IOHIDElementGetCookie entry point as the next declaration but returns
    /// IntPtr; GetElementCookie uses this one when Is64BitProcess is false.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetCookie", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr IOHIDElementGetCookiePtr(System.IntPtr element);
    /// <summary>
    /// Second binding of IOHIDElementGetCookie that returns a uint; GetElementCookie uses this one
    /// when Is64BitProcess is true.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetCookie", CallingConvention = CallingConvention.Cdecl)]
    private static extern uint IOHIDElementGetCookieUInt(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetType", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern HidDeviceKeys.ElementType IOHIDElementGetType(System.IntPtr element);
    /// <summary>
    /// Returns a value of the nested int-based CollectionType enum declared further down.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetCollectionType", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern IOKitHidApi.CollectionType IOHIDElementGetCollectionType(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetUsagePage", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern uint IOHIDElementGetUsagePage(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetUsage", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern uint IOHIDElementGetUsage(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementIsVirtual", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern bool IOHIDElementIsVirtual(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementIsRelative", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern bool IOHIDElementIsRelative(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementIsWrapping", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern bool IOHIDElementIsWrapping(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementIsArray", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern bool IOHIDElementIsArray(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementIsNonLinear", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern bool IOHIDElementIsNonLinear(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementHasPreferredState", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern bool IOHIDElementHasPreferredState(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementHasNullState", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern bool IOHIDElementHasNullState(System.IntPtr element);
    /// <summary>
    /// Returns a CFString handle that the caller does not own, or zero when the element has no
    /// name.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetName", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDElementGetName(System.IntPtr element);
    /// <summary>
    /// The report ID, size and count identify the report an element belongs to and its layout in
    /// that report.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetReportID", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern uint IOHIDElementGetReportID(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetReportSize", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern uint IOHIDElementGetReportSize(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetReportCount", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern uint IOHIDElementGetReportCount(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetUnit", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern uint IOHIDElementGetUnit(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetUnitExponent", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern uint IOHIDElementGetUnitExponent(System.IntPtr element);
    /// <summary>
    /// The logical and physical minimum and maximum come back as CoreFoundationIndex and give the
    /// ranges that raw element values map between.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetLogicalMin", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern CoreFoundationIndex IOHIDElementGetLogicalMin(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetLogicalMax", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern CoreFoundationIndex IOHIDElementGetLogicalMax(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetPhysicalMin", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern CoreFoundationIndex IOHIDElementGetPhysicalMin(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetPhysicalMax", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern CoreFoundationIndex IOHIDElementGetPhysicalMax(System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementGetProperty", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDElementGetProperty(System.IntPtr element, System.IntPtr key);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDElementSetProperty", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern bool IOHIDElementSetProperty(System.IntPtr element, System.IntPtr key, System.IntPtr property);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDManagerGetTypeID", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern CoreFoundationTypeId IOHIDManagerGetTypeID();
    /// <summary>
    /// Creates a manager that the caller owns under the Create rule; options takes NoOptions.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDManagerCreate", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDManagerCreate(System.IntPtr allocator, uint options);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDManagerSetDeviceMatching", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDManagerSetDeviceMatching(System.IntPtr manager, System.IntPtr matching);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDManagerSetDeviceMatchingMultiple", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDManagerSetDeviceMatchingMultiple(System.IntPtr manager, System.IntPtr multiple);
    /// <summary>
    /// The callback is passed as a raw function pointer, not a delegate, so the caller must create
    /// it from a delegate such as DeviceCallback and keep that delegate alive while it is
    /// registered.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDManagerRegisterDeviceMatchingCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDManagerRegisterDeviceMatchingCallback(System.IntPtr manager, System.IntPtr callback, System.IntPtr context);
    /// <summary>
    /// Same raw function-pointer arrangement as the matching callback above.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDManagerRegisterDeviceRemovalCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDManagerRegisterDeviceRemovalCallback(System.IntPtr maanger, System.IntPtr callback, System.IntPtr context);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDManagerScheduleWithRunLoop", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDManagerScheduleWithRunLoop(System.IntPtr manager, System.IntPtr runLoop, System.IntPtr runLoopMode);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDManagerUnscheduleFromRunLoop", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDManagerUnscheduleFromRunLoop(System.IntPtr manager, System.IntPtr runLoop, System.IntPtr runLoopMode);
    /// <summary>
    /// Returns an IOReturn code where 0 means success; the uint options argument can take NoOptions
    /// or a DeviceFlag value.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDManagerOpen", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDManagerOpen(System.IntPtr manager, uint options);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDManagerClose", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern int IOHIDManagerClose(System.IntPtr manager, uint options);
    /// <summary>
    /// Returns a set of device references that the caller owns under the Copy rule and must
    /// release.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDManagerCopyDevices", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDManagerCopyDevices(System.IntPtr manager);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDQueueGetTypeID", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern CoreFoundationTypeId IOHIDQueueGetTypeID();
    /// <summary>
    /// depth is the number of values the queue can hold; the caller owns the returned queue.
    /// AttachQueue can store this handle on the device so that GetAttachedQueue can find it again.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDQueueCreate", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDQueueCreate(System.IntPtr allocator, System.IntPtr device, CoreFoundationIndex depth, uint options);
    /// <summary>
    /// Like the manager callbacks, takes a raw function pointer whose delegate must stay alive
    /// while it is registered.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDQueueRegisterValueAvailableCallback", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDQueueRegisterValueAvailableCallback(System.IntPtr queue, System.IntPtr callback, System.IntPtr context);
    /// <summary>
    /// Starts delivery of values for the elements added with IOHIDQueueAddElement; IOHIDQueueStop
    /// pauses it.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDQueueStart", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDQueueStart(System.IntPtr queue);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDQueueStop", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDQueueStop(System.IntPtr queue);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDQueueScheduleWithRunLoop", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDQueueScheduleWithRunLoop(System.IntPtr queue, System.IntPtr runLoop, System.IntPtr runLoopMode);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDQueueUnscheduleFromRunLoop", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDQueueUnscheduleFromRunLoop(System.IntPtr queue, System.IntPtr runLoop, System.IntPtr runLoopMode);
    /// <summary>
    /// By the Copy rule, each value returned is owned by the caller and has to be released after it
    /// is read.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDQueueCopyNextValue", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDQueueCopyNextValue(System.IntPtr queue);
    /// <summary>
    /// timeout is a double in seconds to wait for the next value.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDQueueCopyNextValueWithTimeout", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDQueueCopyNextValueWithTimeout(System.IntPtr queue, double timeout);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDQueueAddElement", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDQueueAddElement(System.IntPtr queue, System.IntPtr element);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDQueueRemoveElement", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern void IOHIDQueueRemoveElement(System.IntPtr queue, System.IntPtr element);
    /// <summary>
    /// Reads the value as an integer of CoreFoundationIndex width.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDValueGetIntegerValue", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern CoreFoundationIndex IOHIDValueGetIntegerValue(System.IntPtr value);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDValueGetElement", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDValueGetElement(System.IntPtr value);
    /// <summary>
    /// IOHIDValueGetLength and IOHIDValueGetBytePtr together describe the raw bytes of a value; the
    /// pointer comes from a Get call, so it is used only while the value itself is still held.
    /// </summary>
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDValueGetLength", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern CoreFoundationIndex IOHIDValueGetLength(System.IntPtr value);
    [DllImport(IOKitLibrary, EntryPoint = "IOHIDValueGetBytePtr", CallingConvention = CallingConvention.Cdecl), CustomObfuscation(rename = false)]
    public static extern System.IntPtr IOHIDValueGetBytePtr(System.IntPtr value);
    /// <summary>
    /// Its uint value can be passed in place of NoOptions to the open calls above.
    /// </summary>
    public enum DeviceFlag : uint {
        SeizeDevice = 1u,
    }
    /// <summary>
    /// Option values for matching, with None equal to NoOptions.
    /// </summary>
    public enum MatchOption : uint {
        None = 0u,
        Exclusive = 1u,
    }
    /// <summary>
    /// Every callback delegate is Cdecl to match the native side and starts with the context
    /// pointer given at registration, followed by an IOReturn result and the sender handle.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void MultipleValueCallback(System.IntPtr context, int result, System.IntPtr sender, System.IntPtr multiple);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void ValueCallback(System.IntPtr context, int result, System.IntPtr sender, System.IntPtr value);
    /// <summary>
    /// The report argument points into the buffer registered with the callback, and reportLength
    /// gives how many bytes of it are valid for this report.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void ReportCallback(System.IntPtr context, int result, System.IntPtr sender, HidDeviceKeys.ReportType type, uint reportID, System.IntPtr report, CoreFoundationIndex reportLength);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void RemovalCallback(System.IntPtr context, int result, System.IntPtr sender);
    /// <summary>
    /// Matches the signature the manager's matching and removal callbacks expect once they are
    /// turned into function pointers.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void DeviceCallback(System.IntPtr context, int result, System.IntPtr sender, System.IntPtr device);
    /// <summary>
    /// Backed by int so that IOHIDElementGetCollectionType can return it directly through
    /// marshaling.
    /// </summary>
    internal enum CollectionType : int {
        Physical = 0,
        Application = 1,
        Logical = 2,
        Report = 3,
        NamedArray = 4,
        UsageSwitch = 5,
        UsageModifier = 6,
    }
    /// <summary>
    /// Option values for reports, with None equal to NoOptions.
    /// </summary>
    public enum ReportOption : uint {
        None = 0u,
        EnqueueAll = 1u,
    }
    /// <summary>
    /// Returns true only when device is a non-zero IOHIDDevice, the key holds a CFNumber, and that
    /// number converts to SInt32 exactly; in every other case value is left at 0 and false is
    /// returned.
    /// </summary>
    public static bool TryGetUintProperty(System.IntPtr device, System.IntPtr key, out uint value) {
        bool result = false;
        value = 0u;
        if (device != System.IntPtr.Zero) {
            // Checks the CF type before reading any property, so a handle to another CF object
            // returns false instead of being passed to a device call.
            if (IOHIDDeviceGetTypeID() != CoreFoundationNative.CFGetTypeID(device)) return false;
            // The property is read under the Get rule, so it is not released here.
            System.IntPtr property = IOHIDDeviceGetProperty(device, key);
            if (property != System.IntPtr.Zero) {
                if (CoreFoundationNative.CFNumberGetTypeID() == CoreFoundationNative.CFGetTypeID(property)) {
                    // Allocates 4 bytes because kCFNumberSInt32Type writes a 32-bit integer.
                    System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(4);
                    // The bool reports whether the conversion was exact; value is still taken
                    // from the buffer either way, so callers should trust value only when true is
                    // returned.
                    result = CoreFoundationNative.CFNumberGetValue(property, CoreFoundationNative.kCFNumberSInt32Type, buffer);
                    // Casting from int to uint keeps the bits: a stored -1 reads back as
                    // 4294967295, which undoes the cast SetUintProperty makes when it stores a
                    // value.
                    value = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(buffer);
                    // Frees the buffer right after reading, since the value has already been
                    // copied into a managed variable.
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Same checks and results as TryGetUintProperty, but it converts to SInt64, so any number that
    /// fits in 64 bits converts exactly.
    /// </summary>
    public static bool TryGetLongProperty(System.IntPtr device, System.IntPtr key, out long value) {
        bool result = false;
        value = 0L;
        if (device != System.IntPtr.Zero) {
            if (IOHIDDeviceGetTypeID() != CoreFoundationNative.CFGetTypeID(device)) return false;
            System.IntPtr property = IOHIDDeviceGetProperty(device, key);
            if (property != System.IntPtr.Zero) {
                if (CoreFoundationNative.CFNumberGetTypeID() == CoreFoundationNative.CFGetTypeID(property)) {
                    System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
                    // The 8-byte buffer matches the width of kCFNumberSInt64Type.
                    result = CoreFoundationNative.CFNumberGetValue(property, CoreFoundationNative.kCFNumberSInt64Type, buffer);
                    value = System.Runtime.InteropServices.Marshal.ReadInt64(buffer);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Wraps value in a CFNumber and sets it on the device under key; nothing is returned, so a
    /// failed create or a rejected set is not reported to the caller.
    /// </summary>
    public static void SetUintProperty(System.IntPtr device, System.IntPtr key, uint value) {
        System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(4);
        // BitConverter produces the bytes in host order, which is the order CFNumberCreate reads a
        // native SInt32 in. A uint above int.MaxValue, such as 0xFFFFFFFF, is stored as SInt32 -1,
        // and TryGetUintProperty turns it back into the same bits.
        System.Runtime.InteropServices.Marshal.Copy(System.BitConverter.GetBytes(value), 0, buffer, 4);
        System.IntPtr number = CoreFoundationNative.CFNumberCreate(CoreFoundationNative.kCFAllocatorDefault, CoreFoundationNative.kCFNumberSInt32Type, buffer);
        // CFNumberCreate has already copied the value into the new number, so the buffer can be
        // freed before the number is used.
        System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        if (number != System.IntPtr.Zero) {
            IOHIDDeviceSetProperty(device, key, number);
            // Releases the reference this method got from CFNumberCreate, which balances the
            // Create rule whether or not the set succeeded.
            CoreFoundationNative.CFRelease(number);
        }
    }
    /// <summary>
    /// 64-bit counterpart of SetUintProperty, using kCFNumberSInt64Type and an 8-byte buffer.
    /// </summary>
    public static void SetLongProperty(System.IntPtr device, System.IntPtr key, long value) {
        System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
        System.Runtime.InteropServices.Marshal.Copy(System.BitConverter.GetBytes(value), 0, buffer, 8);
        System.IntPtr number = CoreFoundationNative.CFNumberCreate(CoreFoundationNative.kCFAllocatorDefault, CoreFoundationNative.kCFNumberSInt64Type, buffer);
        System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        if (number != System.IntPtr.Zero) {
            IOHIDDeviceSetProperty(device, key, number);
            CoreFoundationNative.CFRelease(number);
        }
    }
    /// <summary>
    /// Stores a queue handle on the device under QueueRefKey, using the width of the current
    /// process so that GetAttachedQueue can read it back with the matching width.
    /// </summary>
    public static void AttachQueue(System.IntPtr device, System.IntPtr queue) {
        // The key wraps QueueRefKey as a CF string whose Handle is what the property calls take.
        CfStringKey key = new CfStringKey(QueueRefKey);
        // In a 64-bit process the pointer needs all 64 bits, so it is stored as SInt64; otherwise
        // it fits in 32 bits and is stored as SInt32.
        if (HidDeviceMonitor.Is64BitProcess) {
            SetLongProperty(device, key.Handle, queue.ToInt64());
            // Keeps the key reachable until after the native call that uses its Handle, so it
            // cannot be reclaimed while that handle is in use; it is disposed only once the set is
            // done.
            System.GC.KeepAlive(key);
            key.Dispose();
        }
        else {
            // In a 32-bit process ToInt32 holds every pointer bit, and the uint cast keeps them
            // for SetUintProperty.
            SetUintProperty(device, key.Handle, (uint)queue.ToInt32());
            System.GC.KeepAlive(key);
            key.Dispose();
        }
        key = null;
    }
    public static HidElementCookie GetElementCookie(System.IntPtr element) {
        // In a 64-bit process the cookie is read through the uint binding, and otherwise through
        // the IntPtr binding; either way it is wrapped in a HidElementCookie.
        return HidDeviceMonitor.Is64BitProcess ? new HidElementCookie(IOHIDElementGetCookieUInt(element)) : new HidElementCookie(IOHIDElementGetCookiePtr(element));
    }
    /// <summary>
    /// Reads back the handle written by AttachQueue. If the property is missing or not a
    /// CFNumber, the Try call leaves value at 0, and the result is IntPtr.Zero.
    /// </summary>
    public static System.IntPtr GetAttachedQueue(System.IntPtr device) {
        long value;
        CfStringKey key = new CfStringKey(QueueRefKey);
        if (HidDeviceMonitor.Is64BitProcess) {
            // The bool result is ignored: on any failure the Try call leaves value at 0, and that
            // turns into IntPtr.Zero below.
            TryGetLongProperty(device, key.Handle, out value);
        }
        else {
            uint value32;
            TryGetUintProperty(device, key.Handle, out value32);
            // The 32-bit value is read back as the int it was stored from, so a stored 0x80001000
            // gives the same pointer bits and fits the 32-bit pointer.
            value = (int)value32;
        }
        System.GC.KeepAlive(key);
        key.Dispose();
        key = null;
        // On a 32-bit process new IntPtr(long) accepts only values in int range. The sign
        // extension above keeps a value like 0x80001000 at -2147479552, where the unsigned
        // 2147487744 would be out of range.
        return new System.IntPtr(value);
    }
}

/*
 * Wraps one IOKit HID device service as an IHidDevice: it retains the service, creates an
 * IOHIDDevice for it, reads its properties and element tree, and derives product and instance
 * GUIDs from those properties. Callers use TryCreate, optionally set Mode, then call
 * StartListening. In InputMode, element value changes arrive through a queue and are raised as
 * ValuesAvailable. In OutputMode, raw input reports go to a report listener that is polled from
 * Update, passed to the attached driver and raised as ReportReceived; output reports are written
 * with WriteOutputReport. Dispose stops listening before releasing the native handles.
 */
#region Header
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.Utils;
using Rewired.HID;
using Rewired.HID.Drivers;
#endregion

/// <summary>
/// Holds one native device handle and one retained service handle; isOpen and isListening gate
/// every open, close, start and stop step, so repeated calls are no-ops.
/// </summary>
sealed class IoKitHidDevice : IDisposable, IHidDevice {

  #region Fields

#region Constants

/// <summary>
/// Depth passed to HidQueue.Create in StartQueue.
/// </summary>
private const uint QueueDepth = 10; // number of queued events to store
/// <summary>
/// Used when the device reports no positive MaxInputReportSize property.
/// </summary>
private const int DefaultMaxInputReportSize = 512;
private const int DefaultMaxOutputReportSize = 512;

#endregion Constants

  /// <summary>
  /// The IOKit service handle, retained in the constructor and released in Dispose only when
  /// serviceRetained is set.
  /// </summary>
  private uint serviceId;
  private bool serviceRetained;
  private IntPtr deviceRef = IntPtr.Zero;
  private Dictionary<string, object> properties = null;
  private IntPtr ownedCfRef = IntPtr.Zero;
  private HidUsage usage;
  private List<HidElement> rootElements;
  private Dictionary<uint, HidElement> elementsByCookie;
  private bool isDisabled;
  private HidQueue queue;
  private int inputReportCounter;
  private readonly int logicalDeviceIndex;
  private Int32 elementCount;
  private List<HidElement> outputElements;
  /// <summary>
  /// Chooses the listening path in StartListening and StopListening; it can only be changed while
  /// the device is closed.
  /// </summary>
  private DeviceMode mode = DeviceMode.InputMode;
  private Boolean isOpen;
  private Boolean isListening;
  private global::Rewired.HID.DeviceConnectionType connectionType;
  private readonly System.Guid productGuid;
  private readonly System.Guid instanceGuid;
  private global::Rewired.HID.Drivers.HIDDeviceDriver driver;
  private global::Rewired.Controller.Extension controllerExtension;
  private HidReportListener reportListener;
  private global::Rewired.HID.HidOutputReportHandler outputReportHandler;
  private VirtualGamepadType controllerType;
  /// <summary>
  /// Stays -1 unless the constructor recognizes one of the virtual gamepad product names.
  /// </summary>
  private int steamControllerIndex = -1;
  private bool disposed;

#endregion Fields

  #region Constructors

  /// <summary>
  /// Construction order matters: the service is retained and the device created first, then
  /// properties are read, and only then can the spoofing and GUIDs use them. On any failure the
  /// partial object is disposed and the exception is rethrown, which TryCreate turns into null.
  /// </summary>
  private IoKitHidDevice(uint deviceSvc, int logicalDeviceIndex) {

    this.serviceId = deviceSvc;
    this.logicalDeviceIndex = logicalDeviceIndex;
    try {
      IOKitApi.IOObjectRetain(deviceSvc);
      // Set right after the retain succeeds, so a Dispose triggered by a later failure releases
      // the service only if it was actually retained.
      this.serviceRetained = true; // IOObjectRetain was called on the serviceId handle
      // Create IOHIDDevice object for this device
      this.deviceRef = IOKitHidApi.IOHIDDeviceCreate(CoreFoundationNative.kCFAllocatorDefault, deviceSvc);
      if(this.deviceRef == IntPtr.Zero) throw new Exception();
      // Get the common device properties we need from the device
      if(!this.ReadDeviceInfo()) {
        throw new Exception();
      }

      this.DetermineConnectionType();
    } catch {
      Logger.LogWarning("Error creating HID device!");
      this.Dispose();
      throw;
    }
    this.isDisabled = false;
    this.queue = null;
    this.inputReportCounter = 0;
    int deviceIndex;
    // The virtual gamepad check applies only to devices whose LocationId is 0 and whose vendor,
    // product and manufacturer match these exact values.
    if(this.LocationId == 0L && this.VendorId == 1118 && this.ProductId == 654 && string.Equals(this.Manufacturer, "Microsoft", StringComparison.OrdinalIgnoreCase)) {
      VirtualGamepadType steamControllerType = VirtualGamepadType.Unset;
      if(this.Product.StartsWith("GamePad-", StringComparison.OrdinalIgnoreCase)) {
        steamControllerType = VirtualGamepadType.Primary;
      } else if(this.Product.StartsWith("StreamingGamePad-", StringComparison.OrdinalIgnoreCase)) {
        steamControllerType = VirtualGamepadType.Secondary;
      }
      // If neither prefix matched, the type is Unset and the check below short-circuits before
      // Substring runs, so the length chosen here is unused.
      int prefixLength = steamControllerType == VirtualGamepadType.Secondary ? "StreamingGamePad-".Length : "GamePad-".Length;
      // Example: "GamePad-3" gives Primary, prefix length 8 and index 3; "StreamingGamePad-1"
      // gives Secondary and index 1. "GamePad-x" fails to parse, so nothing is changed.
      if(steamControllerType != VirtualGamepadType.Unset && int.TryParse(this.Product.Substring(prefixLength), out deviceIndex)) {
        this.steamControllerIndex = deviceIndex;

        this.controllerType = steamControllerType;
        // Spoof device properties
        if(this.properties.ContainsKey("Product")) this.properties.Remove("Product");
        this.properties.Add("Product", "Steam Controller " + deviceIndex);
        if(this.properties.ContainsKey("VendorID")) this.properties.Remove("VendorID");
        this.properties.Add("VendorID", (long)0x28DE);
        if(this.properties.ContainsKey("ProductID")) this.properties.Remove("ProductID");
        this.properties.Add("ProductID", (long)0x11FC);
        if(this.properties.ContainsKey("Manufacturer")) this.properties.Remove("Manufacturer");
        this.properties.Add("Manufacturer", "Valve Corporation");
      }
    }
    this.productGuid = MiscTools.CreateHIDProductGuid(this.VendorId, this.ProductId); // create the product guid, which is the same for all devices of the same type (vendorID, productID)
    // The location and the logical index are part of the hash, so two devices with the same
    // strings and IDs still get different instance guids when their locations or logical indexes
    // differ.
    this.instanceGuid = MiscTools.CreateGuidHashSHA1((this.Manufacturer ?? "") + (this.Product ?? "") + this.VendorId + this.ProductId + (this.SerialNumber ?? "") + this.VersionNumber.ToString() + (this.Transport ?? "") + this.LocationId + logicalDeviceIndex); // create the hardware device guid, which is unique to this exact device
  }

  #endregion Constructors

  #region Properties

  /// <summary>
  /// A differing value is dropped with a warning while the device is open or listening, because the
  /// active queue or report listener belongs to the current mode.
  /// </summary>
  public DeviceMode Mode {
    get {
      return this.mode;
    }
    set {
      if(this.mode != value) {
        if(this.isListening || this.isOpen) {
          Logger.LogWarning("Mode cannot be changed while device is open!");
        } else {
          this.mode = value;
        }
      }
    }
  }

  public Int32 ElementCount {
    get {
      return this.elementCount;
    }
  }

  public int LogicalDeviceIndex {
    get {
      return this.logicalDeviceIndex;
    }
  }

  public Dictionary<String, Object> Properties {
    get {
      return this.properties;
    }
  }

  /// <summary>
  /// A value of zero or less from the properties falls back to the 512 default; for example, 0
  /// returns 512.
  /// </summary>
  public Int32 MaxInputReportSize {
    get {
      int val = (int)CollectionTools.GetDictionaryValueSafe<long>(this.properties, "MaxInputReportSize");
      if(val <= 0) val = IoKitHidDevice.DefaultMaxInputReportSize;
      return val;
    }
  }

  public Int32 MaxOutputReportSize {
    get {
      int val = (int)CollectionTools.GetDictionaryValueSafe<long>(this.properties, "MaxOutputReportSize");
      if(val <= 0) val = IoKitHidDevice.DefaultMaxOutputReportSize;
      return val;
    }
  }

  public List<HidElement> RootElements {
    get {
      return this.rootElements;
    }
  }

  /// <summary>
  /// Looks the element up in the map that ReadDeviceInfo fills from the whole element tree, not
  /// just the root elements.
  /// </summary>
  public HidElement GetElementByCookie(uint cookie) {
    return CollectionTools.GetDictionaryValueSafe<uint, HidElement>(this.elementsByCookie, cookie);
  }

  public HidUsage Usage {
    get {
      return this.usage;
    }
  }

  public HidQueue Queue {
    get {
      return this.queue;
    }
  }

  /// <summary>
  /// False after disposal, or when the element tree is null or empty.
  /// </summary>
  public Boolean HasElements {
    get {
      if(this.disposed) return false;
      if(this.rootElements == null || this.rootElements.Count == 0) return false;
      return true;
    }
  }

  public IntPtr HidDeviceRef {
    get {
      return this.deviceRef;
    }
  }

  public Boolean IsDisabled {
    get {
      return this.isDisabled;
    }
    set {
      this.isDisabled = value;
    }
  }

  public Boolean IsListening {
    get {
      return this.isListening;
    }
  }
  public int InputReportCounter {
    get {
      return this.inputReportCounter;
    }
    set {
      this.inputReportCounter = value;
    }
  }

  public VirtualGamepadType ControllerType {
    get {
      return this.controllerType;
    }
  }

  public int SteamControllerIndex {
    get {
      return this.steamControllerIndex;
    }
  }

  #endregion Properties

  #region Methods

  /// <summary>
  /// Reads the element's current integer value synchronously from the device. A null element or any
  /// exception yields 0, so 0 does not tell a failed read apart from a real zero.
  /// </summary>
  public int GetElementValue(HidElement element) {
    if(element == null) return 0;
    try {
      IntPtr value;
      IOKitHidApi.IOHIDDeviceGetValue(this.deviceRef, element.ElementRef, out value);
      return(int)IOKitHidApi.IOHIDValueGetIntegerValue(value);
    } catch {
      return 0;
    }
  }

  public void SetOutputElements(List<HidElement> elements) {
    this.outputElements = elements;
  }

  /// <summary>
  /// Does nothing unless async updates are enabled and a queue exists. Elements set through
  /// SetOutputElements take priority over the root elements passed with the true flag.
  /// </summary>
  public void RegisterValueElements() {
    if(!HidDeviceMonitor.AsyncUpdateEnabled) return;
    if(this.queue == null) return;
    if(this.outputElements != null) {
      this.queue.AddElements(this.outputElements);
      return;
    }
    this.queue.AddElements(this.RootElements, true);
  }

  #region Report Handler

  /// <summary>
  /// The driver's controller extension is created immediately, so driver must not be null here.
  /// </summary>
  public void AttachDriver(global::Rewired.HID.HidOutputReportHandler handler, global::Rewired.HID.Drivers.HIDDeviceDriver driver) {
    this.outputReportHandler = handler;
    this.driver = driver;
    this.controllerExtension = driver.CreateControllerExtension();
  }

  #endregion Report Handler

  #region Report Writer

  /// <summary>
  /// Writes a report to the device.
  /// </summary>
  /// <returns><c>true</c>, if report was written or <c>false</c> if an error occurred.</returns>
  public Boolean WriteOutputReport(global::Rewired.HID.OutputReport report) {
    // In OutputMode a closed device is opened just for this write and closed again afterwards; a
    // device that was already open stays open.
    switch(this.mode) {
      case DeviceMode.OutputMode:
        bool openedHere = false;
        if(!this.isOpen) {
          if(!this.Open()) return false;
          openedHere = true;
        }
        bool val = this.SetReport(ref report);
        if(openedHere) this.Close();
        return val;
      case DeviceMode.InputMode:
        Logger.LogWarning("Cannot write output report in the current device mode.");
        return false;
    }
    return false;
  }

  #endregion Report Writer

  /// <summary>
  /// Builds a multi-line text with each usage value in decimal and hex; for example, usage page 1
  /// prints as "1 (0x1)".
  /// </summary>
  public string DescribeDevice() {
    string s = "";
    s += "Device Primary Usage Page = " + this.Usage.UsagePage + " (0x" + this.Usage.UsagePage.ToString("x") + ")\n";
    s += "Device Primary Usage = " + this.Usage.UsageId + " (0x" + this.Usage.UsageId.ToString("x") + ")\n";
    s += "Device Ref = " + this.deviceRef + "\n";
    s += "Device Service = " + this.serviceId + "\n";
    s += "Logical Device Number = " + this.logicalDeviceIndex + "\n";
    return s;
  }

#endregion Methods

  #region Device Properties

  public uint ServiceId {
    get {
      return this.serviceId;
    }
  }

  public Rewired.HID.DeviceConnectionType ConnectionType {
    get {
      return this.connectionType;
    }
  }

  /// <summary>
  /// Like the other string properties, this is read from the properties map and sanitized on every
  /// access.
  /// </summary>
  public String Product {
    get {
      return StringTools.SanitizeDeviceString(CollectionTools.GetDictionaryValueSafe<string>(this.properties, "Product"));
    }
  }

  public string Manufacturer {
    get {
      return StringTools.SanitizeDeviceString(CollectionTools.GetDictionaryValueSafe<string>(this.properties, "Manufacturer"));
    }
  }

  public int VendorId {
    get {
      return (int)CollectionTools.GetDictionaryValueSafe<long>(this.properties, "VendorID");
    }
  }

  public int ProductId {
    get {
      return (int)CollectionTools.GetDictionaryValueSafe<long>(this.properties, "ProductID");
    }
  }

  public System.Guid ProductGuid {
    get {
      return this.productGuid;
    }
  }

  public System.Guid InstanceGuid {
    get {
      return this.instanceGuid;
    }
  }

  public global::Rewired.HID.Drivers.HIDDeviceDriver Driver {
    get {
      return this.driver;
    }
    set {
      this.driver = value;
    }
  }

  public global::Rewired.Controller.Extension ControllerExtension {
    get {
      return this.controllerExtension;
    }
    set {
      this.controllerExtension = value;
    }
  }

  public long LocationId {
    get {
      return CollectionTools.GetDictionaryValueSafe<long>(this.properties, "LocationID");
    }
  }

  public string SerialNumber {
    get {
      return StringTools.SanitizeDeviceString(CollectionTools.GetDictionaryValueSafe<string>(this.properties, "SerialNumber"));
    }
  }

  public string Transport {
    get {
      return StringTools.SanitizeDeviceString(CollectionTools.GetDictionaryValueSafe<string>(this.properties, "Transport"));
    }
  }

  public long VersionNumber {
    get {
      return CollectionTools.GetDictionaryValueSafe<long>(this.properties, "VersionNumber");
    }
  }

  public ushort PrimaryUsagePage {
    get {
      return (ushort)CollectionTools.GetDictionaryValueSafe<long>(this.properties, "PrimaryUsagePage");
    }
  }

  public ushort PrimaryUsage {
    get {
      return (ushort)CollectionTools.GetDictionaryValueSafe<long>(this.properties, "PrimaryUsage");
    }
  }

  #endregion Device Properties

  #region Private Members

  public void Update() {
    this.Update(ReInput.currentUpdateLoop);
  }
  /// <summary>
  /// Lets the driver update first, then polls the report listener, which exists only while
  /// listening in OutputMode.
  /// </summary>
  public void Update(UpdateLoopType updateLoop) {
    if(this.driver != null) this.driver.Update(updateLoop);
#region Polling

if(this.reportListener != null) this.reportListener.Poll();

#endregion Polling
  }
  public void UpdateFinished() {
  }
  
  /// <summary>
  /// A disabled device is opened with the seize flag rather than no options; in both cases a failed
  /// open logs an error and leaves isListening false.
  /// </summary>
  public void StartListening() {
    if(this.isListening) return;
    uint openOption = IOKitHidApi.NoOptions;
    if(this.isDisabled) openOption = (uint)IOKitHidApi.DeviceFlag.SeizeDevice;

if(this.Open(openOption) == false) {
  Logger.LogError("Error opening HID device! This device will not function.");
  return;
}
    // InputMode uses the element value queue and OutputMode the raw report listener; isListening
    // is set afterwards even if StartQueue returned early because async updates are off.
    switch(this.mode) {
      case DeviceMode.InputMode:
        this.StartQueue();
        break;
      case DeviceMode.OutputMode:
        this.StartReportListener();
        break;
    }
    this.isListening = true;
  }
  /// <summary>
  /// Each stop method runs while isListening is still true, because both of them return early when
  /// it is false.
  /// </summary>
  public void StopListening() {
    if(this.isListening) {
      switch(this.mode) {
        case DeviceMode.InputMode:
          this.StopQueue();
          break;
        case DeviceMode.OutputMode:
          this.StopReportListener();
          break;
      }
      this.Close();
      this.isListening = false;
    }
  }
  /// <summary>
  /// Fills properties, rootElements, elementCount, usage and elementsByCookie. Any exception,
  /// including a missing PrimaryUsagePage or PrimaryUsage key, is logged and returns false, which
  /// makes the constructor throw.
  /// </summary>
  private bool ReadDeviceInfo() {
    bool val = false;
    try {
      this.properties = new Dictionary<string, object>();
      HidDeviceInfo.AddDeviceProperties(this.deviceRef, this.properties);

IntPtr[] elementRefs = null;
// The copied CFArray is checked for both null and array type before its count and items are read.
IntPtr elements = IOKitHidApi.IOHIDDeviceCopyMatchingElements(this.deviceRef,  IntPtr.Zero, IOKitHidApi.NoOptions);
if(elements == IntPtr.Zero || CoreFoundationNative.CFGetTypeID(elements) != CoreFoundationNative.CFArrayGetTypeID()) {
  throw new Exception("Error creating all device elements array!");
}
CoreFoundationIndex count = CoreFoundationNative.CFArrayGetCount(elements);
elementRefs = new IntPtr[(int)count];
for(int i = 0; i < (int)count; i++) {
  elementRefs[i] = CoreFoundationNative.CFArrayGetValueAtIndex(elements, (CoreFoundationIndex)i);
}
// The array is released once its element pointers have been copied out into elementRefs.
CoreFoundationNative.CFRelease(elements);
List<object> elementList = HidDeviceInfo.BuildElementList(elementRefs, false);
if(elementList == null) {
  throw new Exception("No elements found in device.");
}
// elementCount counts only the top-level elements, not their descendants.
this.rootElements = HidElement.BuildChildren(elementList);
this.elementCount = this.rootElements.Count;

// Cache primary device usage page and usage
ushort devUsagePage = (ushort)(long)this.properties["PrimaryUsagePage"];
ushort devUsage = (ushort)(long)this.properties["PrimaryUsage"];
// The casts assume both primary usage properties are stored as long values; a missing key throws
// into the catch below.
this.usage = new HidUsage(devUsagePage, devUsage);

// Populate element reference dictionary for guick lookups
this.elementsByCookie = new Dictionary<uint, HidElement>();
// Walks the whole tree depth-first; if two elements share a cookie, the one visited later replaces
// the earlier one.
this.RegisterElementCookies(this.rootElements);
val = true;
    } catch(Exception e) {
      string msg = "An exception was thrown while trying to communicate with HID devices.\n";
      msg += "If this is a Mac App Store application, you must request the correct entitlements to allow the application to communicate with HID devices. See Troubleshooting in the documentation for more information.\n\n";
      msg += e.ToString();
      Logger.LogError(msg);
    }
    return val;
  }
  private void RegisterElementCookies(List<HidElement> elements) {
    for(int i = 0; i < elements.Count; i++) {
      HidElement element = elements[i];
      this.elementsByCookie[element.Cookie] = element;
      List<HidElement> children = element.Children;
      if(children != null) {
        this.RegisterElementCookies(children);
      }
    }
  }

  #region StartListening/StopListening

  /// <summary>
  /// If no queue can be created, the device is closed again. Otherwise the callback is set and the
  /// elements are registered before the queue is scheduled, so events only start once both steps
  /// are done.
  /// </summary>
  private void StartQueue() {
    if(this.isListening) return;
    if(!HidDeviceMonitor.AsyncUpdateEnabled) return;
    this.queue = this.CreateQueue(QueueDepth);
    if(this.queue == null) {
      this.Close();
      return;
    }
    this.queue.SetValueCallback(this.OnQueueCallback);
    this.RegisterValueElements();
    this.queue.ScheduleOnCurrentRunLoop(); // start queue
  }
  private void StopQueue() {
    // Disposing the queue and clearing the field lets a later StartQueue create a fresh one.
    if(!this.isListening) return;
    if(!HidDeviceMonitor.AsyncUpdateEnabled) return;
    if(this.queue != null) {
      this.queue.Dispose();
      this.queue = null;
    }
  }
  #region OSX IOHIDDevice specific

  /// <summary>
  /// Reuses an existing listener or creates one sized by MaxInputReportSize. A failure to create or
  /// start it returns silently, with no handler attached and isListening unchanged.
  /// </summary>
  private void StartReportListener() {
    if(!this.isListening) {
      if(this.reportListener == null) {
        try {
          this.reportListener = new HidReportListener(this.deviceRef, this.MaxInputReportSize);
        } catch {
          return;
        }
      }
      try {
        this.reportListener.Start();
      } catch {
        return;
      }
      // The handler is attached only after Start succeeds.
      this.reportListener.InputReportReceived += this.OnInputReport;
      this.isListening = true;
    }
  }
  /// <summary>
  /// Errors from Stop and Dispose are ignored, so the handler is always detached and the listener
  /// field cleared once a listener exists.
  /// </summary>
  private void StopReportListener() {
    if(this.isListening) {
      if(this.reportListener == null) return;
      try {
        this.reportListener.Stop();
      } catch {
      }
      this.reportListener.InputReportReceived -= this.OnInputReport;
      try {
        this.reportListener.Dispose();
      } catch {
      }
      this.reportListener = null;
      this.isListening = false;
    }
  }

  /// <summary>
  /// Requires a valid report, OutputMode and an open device, and succeeds only when
  /// IOHIDDeviceSetReport returns 0; any exception returns false.
  /// </summary>
  private bool SetReport(ref global::Rewired.HID.OutputReport report) {
    if(report.IsValid == false) return false;
    if(this.mode != DeviceMode.OutputMode) return false; // can only write reports in output mode
    if(!this.isOpen) return false; // must be opened
    try {
      int val = IOKitHidApi.IOHIDDeviceSetReport(this.deviceRef, HidDeviceKeys.ReportType.Output, (CoreFoundationIndex)report.reportId, report.buffer, (CoreFoundationIndex)report.reportLength);
      return(val == 0);
    } catch {
      return false;
    }
  }

  /// <summary>
  /// Transport comparisons ignore case; any value other than USB, Bluetooth or BluetoothLowEnergy
  /// maps to None.
  /// </summary>
  private void DetermineConnectionType() {
    string transport = this.Transport;
    if(transport.Equals("USB", StringComparison.OrdinalIgnoreCase)) {
      this.connectionType = Rewired.HID.DeviceConnectionType.Usb;
    } else if(transport.Equals("Bluetooth", StringComparison.OrdinalIgnoreCase) || transport.Equals("BluetoothLowEnergy", StringComparison.OrdinalIgnoreCase)) {
      this.connectionType = Rewired.HID.DeviceConnectionType.Bluetooth;
    } else {
      this.connectionType = Rewired.HID.DeviceConnectionType.None;
    }
  }

  private bool Open() {
    return this.Open(IOKitHidApi.NoOptions);
  }
  /// <summary>
  /// Returns true at once if the device is already open, so the options of a later call are ignored
  /// until Close runs.
  /// </summary>
  private bool Open(uint options) {
    if(this.isOpen) return true;
    try {
      int val = IOKitHidApi.IOHIDDeviceOpen(this.deviceRef, options);
      if(val != 0) return false;
      this.isOpen = true;
      return true;
    } catch {
      return false;
    }
  }
  /// <summary>
  /// The device is closed only if the handle still has the IOHIDDevice type ID. isOpen is cleared
  /// even when closing throws.
  /// </summary>
  private void Close() {
    if(!this.isOpen) return;
    try {
      if(IOKitHidApi.IOHIDDeviceGetTypeID() == CoreFoundationNative.CFGetTypeID(this.deviceRef)) {
        IOKitHidApi.IOHIDDeviceClose(this.deviceRef, IOKitHidApi.NoOptions);
      }
    } catch {
    }
    this.isOpen = false;
  }
  private HidQueue CreateQueue(uint depth) {
    return HidQueue.Create(this.deviceRef, depth);
  }

  private void OnQueueCallback(HidQueue queue) {
    if(this.ValuesAvailable != null) this.ValuesAvailable(queue);
  }
  /// <summary>
  /// The driver parses the raw report first, so ReportReceived subscribers see the parsed state.
  /// </summary>
  private void OnInputReport(uint reportId, IntPtr report, int length, double timestamp) {
    // parse input report if a driver is present
    if(this.driver != null) this.driver.ParseInputReport(report, length, timestamp);
    if(this.ReportReceived != null) this.ReportReceived();
  }

  #endregion

  #endregion

  #endregion

  #region Internal Methods

#region Sorting

/// <summary>
/// Orders devices by LocationId, then LogicalDeviceIndex, then virtual gamepad type and index.
/// </summary>
public static int CompareDevices(IoKitHidDevice a, IoKitHidDevice b) {
  if(a.LocationId > b.LocationId) return 1;
  if(a.LocationId < b.LocationId) return -1;
  if(a.LogicalDeviceIndex > b.LogicalDeviceIndex) return 1;
  if(a.LogicalDeviceIndex < b.LogicalDeviceIndex) return -1;
  // With equal types, a negative index sorts after a non-negative one; otherwise the indexes are
  // compared, so Primary 2 against Primary 0 returns 1.
  if(a.ControllerType != VirtualGamepadType.Unset) {
    if(a.ControllerType == b.ControllerType) {
      if(a.SteamControllerIndex < 0 && b.SteamControllerIndex >= 0) return 1;
      if(a.SteamControllerIndex >= 0 && b.SteamControllerIndex < 0) return -1;
      return a.SteamControllerIndex.CompareTo(b.SteamControllerIndex);
    } else {
      // Between two different set types, the lower enum value sorts first.
      if(b.ControllerType == VirtualGamepadType.Unset) return -1;
      return a.ControllerType < b.ControllerType ? -1 : 1;
    }
  }
  // A device that is no virtual gamepad goes after one that is.
  if(b.ControllerType != VirtualGamepadType.Unset) return 1;
  return 0;
}

#endregion

  #region IDisposable Implementation

  ~IoKitHidDevice() {
    this.Dispose(false);
  }

  public void Dispose() {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }
  /// <summary>
  /// Only the disposing path disposes the driver and handler and releases native handles; the
  /// finalizer path only sets the flag.
  /// </summary>
  private void Dispose(bool disposing) {
    if(this.disposed) return;
    if(disposing) {

      if(this.driver != null) {
        this.driver.Dispose();
      }


      if(this.outputReportHandler != null) {
        this.outputReportHandler.Dispose();
      }

      // Listening must stop while deviceRef is still valid, because Close reads its type ID and
      // closes it.
      this.StopListening();

      if(this.deviceRef != IntPtr.Zero) {
        CoreFoundationNative.CFRelease(this.deviceRef);
        this.deviceRef = IntPtr.Zero;
      }

      // The service is released only when the constructor recorded a successful retain.
      if(this.serviceId != 0) {
        if(this.serviceRetained) {
          IOKitApi.IOObjectRelease(this.serviceId);
          this.serviceId = 0;
        }
      }

      if(this.ownedCfRef != IntPtr.Zero) {
        CoreFoundationNative.CFRelease(this.ownedCfRef);
        this.ownedCfRef = IntPtr.Zero;
      }

      this.properties = null;
    }

    this.disposed = true;
  }

  #endregion

  #endregion

  #region Nested Types

  public enum DeviceMode {
    InputMode,
    OutputMode,
  }

  #endregion

  #region Events

  /// <summary>
  /// Raised from the queue callback with the queue that has values ready to read.
  /// </summary>
  public event Action<HidQueue> ValuesAvailable;
  public event Action ReportReceived;

  #endregion

  #region Static Functions

  /// <summary>
  /// Returns null instead of throwing when the service can't be retained, the device can't be
  /// created or its info can't be read.
  /// </summary>
  public static IoKitHidDevice TryCreate(uint deviceSvc, int logicalDeviceIndex) {
    try {
      return new IoKitHidDevice(deviceSvc, logicalDeviceIndex);
    } catch {
      return null;
    }
  }

  #endregion

}

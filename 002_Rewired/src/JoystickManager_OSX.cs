/*
 * Finds game controllers through IOKit and keeps one live HidDevice instance per attached
 * controller. A refresh lists the devices that match three Generic Desktop usages (joystick, game
 * pad, multi-axis controller) and drops duplicates by service and logical index. It reuses
 * instances already held (matched by InstanceGuid) and builds the others through a custom HID
 * driver or the generic JoystickFactory. New devices report element changes back to this listener,
 * which forwards them to one callback, and devices that vanished are disposed. The `all`/`count`
 * pair holds the current sorted set that polling, lookups and disposal all read.
 */
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.HID;
using Rewired.HID.Drivers;

/// <summary>
/// This class checks for joysticks attached to the system.
/// </summary>
internal sealed partial class JoystickManager : IDisposable, IElementChangeListener {

    /// <summary>
    /// Identifies one logical device by its IOKit service id plus the index of its root collection,
    /// so that the same collection found under two usage queries compares equal.
    /// </summary>
    private struct DeviceKey {
        public uint Service;
        public int LogicalIndex;

        public DeviceKey(uint deviceSvc, int logicalDeviceIndex) {
            this.Service = deviceSvc;
            this.LogicalIndex = logicalDeviceIndex;
        }
    }

    /// <summary>
    /// Current sorted device array, or null before the first successful refresh and after
    /// RemoveAllJoysticks; `count` is set from its length in SetAllJoysticks.
    /// </summary>
    private HidDevice[] all;
    private int count;

    /// <summary>
    /// When set, GetJoystick tries a vendor/product HID driver first and may accept devices whose
    /// primary usage is not a joystick usage.
    /// </summary>
    private readonly bool _useCustomDrivers;

    /// <summary>
    /// Any of these callbacks may be null; every invoke checks before calling.
    /// </summary>
    private ElementValueChangedHandler elementValueChangedCallback;
    private AttachedCallback joystickAttachedCallback;
    private DetachedCallback joystickDetachedCallback;

    public HidDevice[] Joysticks { get { return all; } }

    public int JoystickCount { get { return count; } }

    public JoystickManager(bool useCustomDrivers, ElementValueChangedHandler joystickElementChangedCallback, AttachedCallback joystickAttachedCallback, DetachedCallback joystickDetachedCallback) {
        this._useCustomDrivers = useCustomDrivers;
        this.elementValueChangedCallback = joystickElementChangedCallback;
        this.joystickAttachedCallback = joystickAttachedCallback;
        this.joystickDetachedCallback = joystickDetachedCallback;
    }

    /// <summary>
    /// Refreshes the joystick list.
    /// </summary>
    public void RefreshJoysticks() {
        // If anything throws, the error is only logged and `all` keeps its previous array, because
        // SetAllJoysticks is the last step.
        try {
            var newList = GetActiveJoysticks();

            // If any joystick in previous list is not to be listening, stop and dispose it

            var prevJoysticks = all != null ? all : new HidDevice[0];
            var newJoysticks = new List<HidDevice>();

            // Matching is by reference: GetActiveJoysticks hands back the existing instance for a
            // device it already knows, so only newly built devices get this manager as listener
            // and start listening.
            foreach(var j in newList) {
                newJoysticks.Add(j);
                bool found = false;
                foreach(var j0 in prevJoysticks) {
                    if(object.ReferenceEquals(j0, j)) {
                        found = true;
                        break;
                    }
                }
                if(!found) {
                    j.SetElementChangedDelegate(this);
                    j.StartListening();
                }
            }
            // Previous devices absent from the new list are disposed; null slots are skipped.
            for(int j0 = 0; j0 < prevJoysticks.Length; j0++) {
                var item = prevJoysticks[j0];
                if(item == null) continue;
                bool found = false;
                foreach(var j in newJoysticks) {
                    if(object.ReferenceEquals(j, item)) {
                        found = true;
                        break;
                    }
                }
                if(found) continue;
                item.Dispose();
            }

            newJoysticks.Sort(HidDevice.CompareDevices);
            SetAllJoysticks(newJoysticks.ToArray());

        } catch(Exception ex) {
            Logger.LogError("Encountered an exception during joystick refresh!");
        }
    }

    /// <summary>
    /// Polls only the first `count` entries, so a null or empty array does nothing.
    /// </summary>
    public void UpdateAllValues() {
        if(all == null) return;

        for(int i = 0; i < count; i++) {
            var d = all[i];
            if(d == null) continue;
            d.UpdateValueOfAllElements();
        }
    }

    public void InvokeAttached() {
        if(joystickAttachedCallback != null) joystickAttachedCallback();
    }

    public void InvokeDetached() {
        if(joystickDetachedCallback != null) joystickDetachedCallback();
    }

    public void ElementValueChanged_XAxis(IJoystick joystick, int stickIndex, int rawValue) {
        // The second argument is the element type code: 0 X axis, 1 Y axis, 2 other axis, 3 POV, 4
        // button; X and Y pass 0 as the element index.
        if(elementValueChangedCallback != null) elementValueChangedCallback(joystick, 0, stickIndex, 0, rawValue);
    }

    public void ElementValueChanged_YAxis(IJoystick joystick, int stickIndex, int rawValue) {
        if(elementValueChangedCallback != null) elementValueChangedCallback(joystick, 1, stickIndex, 0, rawValue);
    }

    public void ElementValueChanged_OtherAxis(IJoystick joystick, int stickIndex, int axisIndex, int rawValue) {
        if(elementValueChangedCallback != null) elementValueChangedCallback(joystick, 2, stickIndex, axisIndex, rawValue);
    }

    public void ElementValueChanged_Pov(IJoystick joystick, int stickIndex, int povIndex, int value) {
        if(elementValueChangedCallback != null) elementValueChangedCallback(joystick, 3, stickIndex, povIndex, value);
    }

    public void ElementValueChanged_Button(IJoystick joystick, int buttonIndex, int value) {
        // For buttons the stick index is 0 and the button index goes in the element index.
        if(elementValueChangedCallback != null) elementValueChangedCallback(joystick, 4, 0, buttonIndex, value);
    }

    //------------------------------------------------------------------------------------------
    // PRIVATE METHODS
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// Gets a list of all active joysticks.
    /// Device refs that are already in use or produce no joystick are disposed.
    /// </summary>
    private List<HidDevice> GetActiveJoysticks() {
        // Walks backwards so that RemoveAt(i) does not shift entries that are still to be visited.
        var deviceRefList = GetAllDeviceRefs();

        var activeDevices = new List<HidDevice>();
        for(int i = deviceRefList.Count - 1; i >= 0; i--) {
            IoKitHidDevice deviceRef = deviceRefList[i];
            if(deviceRef == null) continue;

            // A device already held under the same InstanceGuid keeps its old instance, and the
            // fresh ref is disposed so two handles are never open for one device.
            int index = FindJoystickIndex(all, deviceRef.InstanceGuid);
            if(index >= 0) { // device previously created; keep the existing joystick
                deviceRef.Dispose();
                deviceRefList.RemoveAt(i);
                activeDevices.Add(all[index]);
                continue;
            }

            // A ref that yields no joystick is disposed here, because nothing else holds it.
            HidDevice joystick = GetJoystick(deviceRef);
            if(joystick != null) {
                activeDevices.Add(joystick);
            } else {
                deviceRef.Dispose();
                deviceRefList.RemoveAt(i);
            }
        }

        activeDevices.Sort(HidDevice.CompareDevices);
        return activeDevices;
    }

    private List<IoKitHidDevice> GetAllDeviceRefs() {
        // The filter must be ready before HandleCurrentDevice consults its ignore list.
        ControllerDeviceFilter.EnsureInitialized();

        var joysticks = GetDeviceRefList(1u, 4u, false); // Generic Desktop: Joystick
        var gamePads = GetDeviceRefList(1u, 5u, false); // Generic Desktop: Game Pad
        var multiAxis = GetDeviceRefList(1u, 8u, false); // Generic Desktop: Multi-axis Controller

        // Drop devices that were already found in a previous list
        var keys = new List<DeviceKey>();
        // Call order sets priority: keys are shared, so a collection seen as a joystick is dropped
        // from the game pad and multi-axis lists, and a game pad is dropped from the multi-axis
        // list.
        RemoveDuplicateDevices(joysticks, keys);
        RemoveDuplicateDevices(gamePads, keys);
        RemoveDuplicateDevices(multiAxis, keys);

        // Capacity is sized for the worst case; null entries are skipped while merging.
        var deviceRefList = new List<IoKitHidDevice>(joysticks.Count + gamePads.Count + multiAxis.Count);
        foreach(var list in new[] { joysticks, gamePads, multiAxis }) {
            for(int i = 0; i < list.Count; i++) {
                if(list[i] == null) continue;
                deviceRefList.Add(list[i]);
            }
        }

        deviceRefList.Sort(IoKitHidDevice.CompareDevices);
        return deviceRefList;
    }

    /// <summary>
    /// Scans from the end and records each new (service, logical index) pair; a later hit on a
    /// known pair is disposed and removed. Example: keys already hold (7, 0), and the list is
    /// [(7,0), (9,1)]. Then (9,1) is added and (7,0) is disposed.
    /// </summary>
    private static void RemoveDuplicateDevices(List<IoKitHidDevice> devices, List<DeviceKey> keys) {
        for(int i = devices.Count - 1; i >= 0; i--) {
            if(devices[i] == null) continue;
            if(keys.FindIndex(x => x.Service == devices[i].ServiceId && x.LogicalIndex == devices[i].LogicalDeviceIndex) < 0) {
                keys.Add(new DeviceKey(devices[i].ServiceId, devices[i].LogicalDeviceIndex));
            } else {
                devices[i].Dispose();
                devices.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Gets a list of device refs for all connected devices matching the dictionary, usage page and usage specified.
    /// </summary>
    private List<IoKitHidDevice> GetDeviceRefList(IntPtr matchingDictionary, uint usagePage, uint usage, bool requireLocationId) {

        // Zero means no iterator; the finally block releases it only when it was set.
        uint deviceIter = 0; // Device iterator

        var deviceRefList = new List<IoKitHidDevice>();

        try {
            // Get iterator for HID devices that match the dictionary provided
            IOKitApi.IOServiceGetMatchingServices(0, matchingDictionary, out deviceIter);

            if(deviceIter == 0) return new List<IoKitHidDevice>();

            uint currentDevice;
            // IOIteratorNext returns 0 when exhausted. Errors from one device are swallowed so
            // that the rest are still listed, and each service object is released after handling.
            while((currentDevice = IOKitApi.IOIteratorNext(deviceIter)) != 0) {
                // Iterate over all connected devices in list (one at a time) that match usage page and usage
                try {
                    HandleCurrentDevice(currentDevice, usagePage, usage, requireLocationId, deviceRefList);
                } catch {
                }

                // Release the device
                IOKitApi.IOObjectRelease(currentDevice);
            }

            deviceRefList.Sort(IoKitHidDevice.CompareDevices);
        } finally {
            if(deviceIter != 0) IOKitApi.IOObjectRelease(deviceIter);
        }

        return deviceRefList;
    }

    private void HandleCurrentDevice(uint currentDevice, uint usagePage, uint usage, bool requireLocationId, List<IoKitHidDevice> deviceRefList) {

        if(deviceRefList == null) deviceRefList = new List<IoKitHidDevice>();

        // Index -1 builds a whole-device ref used only for inspection; the finally block disposes
        // it on every path, including the early returns.
        IoKitHidDevice deviceRef = IoKitHidDevice.TryCreate(currentDevice, -1);

        // Check if we actually got a device
        if(deviceRef == null) return;

        try {
            // The location and ignore-list checks apply only to a device that is no virtual gamepad.
            if(deviceRef.ControllerType == VirtualGamepadType.Unset) {
                if(requireLocationId && deviceRef.LocationId == 0) return;
                if(ControllerDeviceFilter.IsDeviceIgnored((ushort)deviceRef.VendorId, (ushort)deviceRef.ProductId)) return;
            }

            bool usageMatched = false;
            var logicalDevices = new List<IoKitHidDevice>();
            // Each root collection that matches the usage page and usage gets its own logical
            // device, built with that collection's index.
            for(int i = 0; i < deviceRef.ElementCount; i++) {

                HidElement element = deviceRef.RootElements[i];
                if(element.Usage.UsagePage == usagePage && element.Usage.UsageId == usage) {
                    var d = IoKitHidDevice.TryCreate(currentDevice, i);
                    if(d != null) {
                        logicalDevices.Add(d);
                        usageMatched |= d.HasElements;
                    }
                }
            }
            // Kept only if some matching collection has elements. Example: two matching
            // collections, the first with elements and the second empty. The first is added and
            // the second is disposed; with no elements anywhere, all are disposed.
            if(usageMatched) {
                for(int i = 0; i < logicalDevices.Count; i++) {
                    IoKitHidDevice d = logicalDevices[i];
                    if(d.HasElements) {
                        deviceRefList.Add(d);
                    } else {
                        d.Dispose();
                    }
                }
            } else {
                // Didn't match, so not our device.
                // Kill dev refs
                for(int i = 0; i < logicalDevices.Count; i++) {
                    logicalDevices[i].Dispose();
                }
            }
        } finally {
            deviceRef.Dispose();
        }
    }

    /// <summary>
    /// Gets the joystick instance for the specified device ref
    /// </summary>
    /// <returns>The joystick.</returns>
    /// <param name="deviceRef">Device reference.</param>
    private HidDevice GetJoystick(IoKitHidDevice deviceRef) {

        if(deviceRef == null) return null;

        // Non-joystick means the primary usage page is not Generic Desktop (1), or the mapper does
        // not class the primary usage as a joystick.
        bool isNonJoystick = deviceRef.PrimaryUsagePage != 1 || !HidUsageMapper.GenericDesktop.IsJoystick(deviceRef.PrimaryUsage);

        if(isNonJoystick && !_useCustomDrivers) return null;

        try {
            if(_useCustomDrivers) { // custom driver handling enabled

                // A negative id means no driver is registered for this vendor/product pair.
                int driverId = HIDDeviceDriver.FindDriverId(deviceRef.VendorId, deviceRef.ProductId);
                if(driverId >= 0) { // we have an HID driver; use it

                    // Create output report handler
                    var outputReportHandler = new HidOutputReportHandler(deviceRef.WriteOutputReport);

                    // Output mode is set before the driver is built; if this path does not return
                    // a driver-backed joystick, the later mode check puts the ref back in input
                    // mode.
                    deviceRef.Mode = IoKitHidDevice.DeviceMode.OutputMode;

                    HIDDeviceDriver driver = HIDDeviceDriver.GetDriver(
                        driverId,
                        new HIDDeviceDriver.InitArgs(
                            ReInput.configVars.updateLoop,
                            deviceRef.ConnectionType,
                            65535,
                            -65535,
                            -1,
                            4500,
                            deviceRef.MaxInputReportSize,
                            deviceRef.MaxOutputReportSize,
                            deviceRef.WriteOutputReport,
                            outputReportHandler.WriteReport
                        )
                    );
                    if(driver != null) {
                        // Built-in driver exists
                        JoystickDriver joystick = JoystickDriver.Create(deviceRef, driver, outputReportHandler);
                        // Throwing sends control to the empty catch, which goes on to the generic
                        // factory below.
                        if(joystick == null) throw new Exception();
                        return joystick;
                    }
                }
                // Reached only when no driver was found or GetDriver returned null, so a
                // non-joystick device is rejected here.
                if(isNonJoystick) return null; // no custom driver for a non-joystick device, so skip and return null
            }
        } catch {

        }

        // Generic path: the device must be in input mode before JoystickFactory wraps it.
        if(deviceRef.Mode != IoKitHidDevice.DeviceMode.InputMode) deviceRef.Mode = IoKitHidDevice.DeviceMode.InputMode;
        return JoystickFactory.Create(deviceRef);
    }

    /// <summary>
    /// Sets the array of all joystick instances
    /// </summary>
    private void SetAllJoysticks(HidDevice[] joysticks) {
        // Passing the current array again changes nothing; otherwise `count` follows the new
        // array's length.
        if(all == joysticks) return;
        all = joysticks;
        count = Joysticks.Length;
    }

    /// <summary>
    /// Compares by reference and checks only the first `count` slots; returns -1 when absent or
    /// when `all` is null.
    /// </summary>
    private int FindJoystickIndex(IJoystick joystick) {
        if(all == null) return -1;
        for(int i = 0; i < count; i++) {
            if(object.ReferenceEquals(all[i], joystick)) return i;
        }
        return -1;
    }

    /// <summary>
    /// Matches by InstanceGuid and skips null slots; returns -1 for a null array or no match.
    /// </summary>
    private int FindJoystickIndex(HidDevice[] joysticks, Guid instanceGuid) {
        if(joysticks == null) return -1;
        for(int i = 0; i < joysticks.Length; i++) {
            if(joysticks[i] == null) continue;
            if(joysticks[i].InstanceGuid == instanceGuid) return i;
        }
        return -1;
    }

    /// <summary>
    /// Removes all joysticks and resets joystick list.
    /// </summary>
    private void ResetJoystickList() {
        // Because everything is disposed and `all` is cleared first, the refresh finds no existing
        // instances and builds every device anew.
        RemoveAllJoysticks();
        RefreshJoysticks();
    }

    /// <summary>
    /// Removes all joysticks and clears the connected joystick list.
    /// </summary>
    private void RemoveAllJoysticks() {
        // Disposes each held device, then clears the array and count.
        if(all == null) return;
        for(int i = 0; i < count; i++) {
            if(all[i] == null) continue;
            all[i].Dispose();
        }
        all = null;
        count = 0;
    }

    ~JoystickManager() {
        // The finalizer passes false, so held devices are not touched from the finalizer thread.
        Dispose(false);
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    bool isDisposed;
    /// <summary>
    /// The flag makes repeated calls no-ops; devices are disposed only on the explicit Dispose
    /// path.
    /// </summary>
    private void Dispose(bool disposing) {
        if(isDisposed) return;
        if(disposing) RemoveAllJoysticks();
        isDisposed = true;
    }
}

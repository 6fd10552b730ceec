/*
 * Wraps a HID device as a joystick. At construction it picks one top-level joystick, game pad or
 * multi-axis collection by the device's logical index. It walks that collection's element tree and
 * sorts the leaf elements into sticks (axes and hats) and a button list sorted by usage. Those
 * elements are registered with the device, and its ValuesAvailable event feeds
 * HandleInputValueCallback. That method matches each queued value to an element by cookie, scales
 * it and passes it to the listener set through SetElementChangedDelegate; UpdateValueOfAllElements
 * pushes current values down the same path. Force feedback is set up last and kept only for
 * services conforming to the two controller classes checked in SetupDeviceFF, and Dispose unhooks
 * the event and disposes it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// This is for a completely custom implementation using standard associated APIs.
/// </summary>
internal sealed class JoystickFactory : HidDevice, IDisposable, IHidDevice, IJoystick {

    /// <summary>
    /// Holds one HidStick for each element group that yielded at least one stick element; positions
    /// in this list are the stick indexes passed to the listener.
    /// </summary>
    private List<HidStick> _sticksList;
    /// <summary>
    /// Holds leaf elements with button usages, sorted by usage once discovery finishes; positions
    /// here are the button indexes reported to the listener.
    /// </summary>
    private List<HidElement> _buttonsList;
    /// <summary>
    /// Holds the candidate collections from SetElementList, each a one-element list around a root
    /// collection, or the device's empty root list itself; the device's logical index selects one.
    /// </summary>
    private List<List<HidElement>> _joystickElements;
    /// <summary>
    /// Receives every value change from both the input callback and UpdateValueOfAllElements; both
    /// call it without a null check.
    /// </summary>
    private IElementChangeListener _updateDelegate;
    /// <summary>
    /// Set only by SetupDeviceFF, when a supported force-feedback device is found.
    /// </summary>
    private IForceFeedbackDevice _deviceFF;
    /// <summary>
    /// Makes Dispose run once and makes HasActiveElements report false afterward.
    /// </summary>
    private bool _isDisposed;

    #region Constructors

    /// <summary>
    /// The build order matters. The lists must exist before SetElementList and GetElements fill
    /// them, and buttons are sorted before GetAllElements registers them, so registration order
    /// matches button indexes.
    /// </summary>
    private JoystickFactory(IoKitHidDevice hidDevice) : base(hidDevice) {

        // Initialize
        try {
            _buttonsList = new List<HidElement>();
            _sticksList = new List<HidStick>();
            _joystickElements = new List<List<HidElement>>();

            SetElementList();
            // An empty root list still yields one empty group, so the next check throws only when
            // roots exist but none is a joystick-type collection.
            int joyCount = _joystickElements.Count;
            if(joyCount == 0) throw new System.Exception();
            // Selects one collection on a device exposing several; with two groups, a logical
            // index of 2 throws here.
            if(device.LogicalDeviceIndex >= joyCount) throw new ArgumentOutOfRangeException("logicalDeviceNumber");
            GetElements(_joystickElements[device.LogicalDeviceIndex]);
            _buttonsList.Sort(HidElement.CompareByUsage);

            // Register the elements with the device
            device.SetOutputElements(GetAllElements());

            // Receive the input values reported by the device
            device.ValuesAvailable += HandleInputValueCallback;

        } catch {
            // Any failure disposes the partly built object and rethrows; Create turns the
            // exception into a null result.
            Rewired.Logger.LogWarning("Error creating HID joystick!");
            this.Dispose();
            throw;
        }
        _updateDelegate = null;
        // Runs only after the element setup succeeded; its own errors are caught inside, so they
        // never abort construction.
        SetupDeviceFF();
    }

    /// <summary>
    /// The finalizer passes false, so the event unhook, list release and force-feedback disposal
    /// are skipped; only the flag and the base cleanup run.
    /// </summary>
    ~JoystickFactory() {
        Dispose(false);
    }

    /// <summary>
    /// Returns null, instead of throwing, for a null device, a failed construction, or a device
    /// whose chosen group produced no sticks or buttons, so callers only need a null check.
    /// </summary>
    public static JoystickFactory Create(IoKitHidDevice hidDevice) {
        if(hidDevice == null) return null;
        try {
            JoystickFactory joystick = new JoystickFactory(hidDevice);
            // A collection with no usable axes, hats or buttons is disposed at once rather than
            // handed back.
            if(!joystick.HasActiveElements) {
                joystick.Dispose();
                return null;
            }
            return joystick;
        } catch {
            return null;
        }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Counts every candidate collection on the device, not only the one this object uses.
    /// </summary>
    public int CollectionCount { get { return _joystickElements.Count; } }

    public List<HidElement> Buttons {
        get { return _buttonsList;}
    }

    public int StickCount { get { return _sticksList.Count; } }

    public HidStick GetStick(int index) {
        // An out-of-range index returns null rather than throwing.
        if(index < 0 || index >= _sticksList.Count) return null;
        return _sticksList[index];
    }

    /// <summary>
    /// Left empty; queued input arrives through the ValuesAvailable handler instead.
    /// </summary>
    public void OnInputReport(HidQueue queue) {}

    #endregion

    #region Private Methods

    private void SetElementList() {

        // Goes through the top-level elements and creates a group for each joystick collection
        List<HidElement> rootElements = device.RootElements;
        // With no roots, the empty list itself becomes the single group, so the constructor's
        // count check passes and GetElements finds nothing.
        if(rootElements.Count == 0) {
            _joystickElements.Add(rootElements);
            return;
        }

        HidElement element;
        uint usage;
        uint usagePage;
        for(int i = 0; i < rootElements.Count; i++) {
            element = rootElements[i];
            usagePage = element.Usage.UsagePage;
            usage = element.Usage.UsageId;

            // only Generic Desktop joystick, gamepad and multi-axis controller collections
            if(usagePage != 1) continue;
            // On usage page 1 (Generic Desktop), usages 4, 5 and 8 are joystick, game pad and
            // multi-axis controller; each matching root becomes its own group.
            if(usage != 4 && usage != 5 && usage != 8) continue;

            _joystickElements.Add(new List<HidElement>(new[] { element }));
        }
    }

    /// <summary>
    /// Any element with children is only walked, never added. Each leaf is offered to the stick
    /// first and the button list second; anything else is dropped.
    /// </summary>
    private void GetElements(List<HidElement> inputElements) {

        // This method filters the joystick elements and sorts them into the appropriate list

        HidStick stick = new HidStick();
        bool hasStickElements = false;
        HidElement element;
        uint usage;
        uint usagePage;
        List<HidElement> children;
        for(int i = 0; i < inputElements.Count; i++) {
            element = inputElements[i];
            usagePage = element.Usage.UsagePage;
            usage = element.Usage.UsageId;
            children = element.Children;

            if(children.Count > 0) {
                // Element has subElements. Go recursively
                GetElements(children);
                continue;
            }

            // Skip Generic Desktop pointer elements
            if(usagePage == 1 && usage == 1) continue;

            // Add the element to the stick if it takes it
            if(stick.TryAddElement(element)) {
                hasStickElements = true;
                continue;
            }

            // If the usage is a button usage, add to button list.
            if(HidUsageMapper.IsButtonUsage((ushort)usagePage, (ushort)usage)) {
                _buttonsList.Add(element);
            }
        }
        // Each call makes its own HidStick, so a nested collection holding stick leaves becomes a
        // separate stick, added before the enclosing collection's stick.
        if(hasStickElements) _sticksList.Add(stick);
    }

    /// <summary>
    /// Scales the element value to the range -65536 to 65536, or 0 to 65536 if positiveOnly is set.
    /// </summary>
    private int GetCalibratedAxisValue(HidElement element, int currentValue, bool positiveOnly) {
        int min;
        int max;

        // The element's sign adjustment is applied before mapping.
        currentValue = element.AdjustSignedValue(currentValue);
        if(positiveOnly) {
            min = 0;
            max = 65536;
        } else {
            min = -65536;
            max = 65536;
        }

        int outputRange = max - min;
        long inputRange = element.MaxValue - element.MinValue;
        long offset = currentValue - element.MinValue;
        // Linear mapping: for an element with a range of 0 to 255 and a reading of 128, the signed
        // output is 128 * 131072 / 255 = 65793 (integer division) minus 65536, giving 257; with
        // positiveOnly it is 128 * 65536 / 255 = 32896.
        return (int)(offset * outputRange / inputRange) + min;
    }

    private int GetPovValue(HidElement element, int currentValue) {
        int max = (int) element.MaxValue;
        int min = (int) element.MinValue;

        // If value is out of range, return -1
        if(currentValue < min || currentValue > max) return -1;
        // Scales a hat position to hundredths of a degree. For min 0 and max 7, the step is 36000
        // / 8 = 4500, so reading 3 becomes 13500. The division happens first, so ranges that do
        // not divide 36000 lose the remainder on every step.
        return 36000 / (max - min + 1) * (currentValue - min);
    }

    /// <summary>
    /// Linear search by cookie over each stick's X axis; the first match wins, and the stick index
    /// comes back through stickIndex.
    /// </summary>
    private bool FindXAxisElement(out int stickIndex, out HidElement element, uint cookie) {
        stickIndex = 0;
        element = null;

        for(int i = 0; i < _sticksList.Count; i++) {
            HidElement current = _sticksList[i].XAxis;
            if(current == null) continue;

            if(current.Cookie == cookie) {
                stickIndex = i;
                element = current;
                return true;
            }
        }
        return false;
    }

    private bool FindYAxisElement(out int stickIndex, out HidElement element, uint cookie) {
        stickIndex = 0;
        element = null;

        for(int i = 0; i < _sticksList.Count; i++) {
            HidElement current = _sticksList[i].YAxis;
            if(current == null) continue;

            if(current.Cookie == cookie) {
                stickIndex = i;
                element = current;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same search over each stick's extra axes; axisIndex is the position within that stick, not
    /// across the whole device.
    /// </summary>
    private bool FindOtherAxisElement(out int stickIndex, out int axisIndex, out HidElement element, uint cookie) {
        stickIndex = 0;
        axisIndex = 0;
        element = null;

        for(int i = 0; i < _sticksList.Count; i++) {
            HidStick stick = _sticksList[i];
            for(int j = 0; j < stick.OtherAxisCount; j++) {
                HidElement current = stick.GetOtherAxis(j);
                if(current == null) continue;

                if(current.Cookie == cookie) {
                    stickIndex = i;
                    axisIndex = j;
                    element = current;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same search over each stick's hats; povIndex is the position within that stick.
    /// </summary>
    private bool FindPovElement(out int stickIndex, out int povIndex, out HidElement element, uint cookie) {
        stickIndex = 0;
        povIndex = 0;
        element = null;

        for(int i = 0; i < _sticksList.Count; i++) {
            HidStick stick = _sticksList[i];
            for(int j = 0; j < stick.PovCount; j++) {
                HidElement current = stick.GetPov(j);
                if(current == null) continue;

                if(current.Cookie == cookie) {
                    stickIndex = i;
                    povIndex = j;
                    element = current;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// This order is what the device is given as its output elements: each stick's ordered elements
    /// in stick order, then the buttons in sorted order.
    /// </summary>
    private List<HidElement> GetAllElements() {
        List<HidElement> output = new List<HidElement>();

        // get stick elements
        for(int i = 0; i < _sticksList.Count; i++) {
            output.AddRange(_sticksList[i].GetOrderedElements());
        }

        // get button elements
        output.AddRange(_buttonsList);

        return output;
    }

    #endregion

    #region Debugging

    /// <summary>
    /// Adds information from the joystick getters for the given joystick, useful for debugging purposes.
    /// </summary>
    /// <returns>String with current joystick data from the getters.</returns>
    private string GetJoystickInformation() {
        // Builds a text dump of the device description, every stick's description, and the usage
        // page, usage and cookie of each button.
        string output = device != null ? device.DescribeDevice() : string.Empty;

        output += "Stick Count = " + StickCount + "\n";
        for(int i = 0; i < _sticksList.Count; i++) {
            output += "Stick " + i + ":\n";
            output += _sticksList[i].GetDescription();
        }

        output += "Button Count = " + ButtonCount + "\n";
        for(int i = 0; i < _buttonsList.Count; i++) {
            output += "Button " + i +
                      "\n    usagePage = " + _buttonsList[i].Usage.UsagePage + " (0x" + _buttonsList[i].Usage.UsagePage.ToString("x") +
                      ")\n    usage = " + _buttonsList[i].Usage.UsageId + " (0x" + _buttonsList[i].Usage.UsageId.ToString("x") +
                      ")\n    cookie = " + _buttonsList[i].Cookie +
                      "\n";
        }
        return output;
    }

    #endregion

    #region Overrides
    // We override joystick getters

    public override bool HasActiveElements {
        // Reports true only when the base reports active elements, the object is not disposed, and
        // at least one stick has elements or one non-null button exists; Create uses this to
        // reject empty devices.
        get {
            if(!base.HasActiveElements) return false;
            if(_isDisposed) return false;

            if(_sticksList != null) {
                for(int i = 0; i < _sticksList.Count; i++) {
                    if(_sticksList[i] == null) continue;
                    if(_sticksList[i].HasAnyElements) return true;
                }
            }

            if(_buttonsList != null) {
                for(int i = 0; i < _buttonsList.Count; i++) {
                    if(_buttonsList[i] != null) return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Adds a stick-count check on top of base matching; only another JoystickFactory can match.
    /// </summary>
    public override bool Matches(HidDevice deviceRecord, bool strict) {
        if(!base.Matches(deviceRecord, strict)) return false;
        var other = deviceRecord as JoystickFactory;
        if(other == null) return false;
        if(this.StickCount != other.StickCount) return false;
        return true;
    }

    public override void SetElementChangedDelegate(IElementChangeListener newDelegate) {
        _updateDelegate = newDelegate;
    }

    /// <summary>
    /// Reads each element's current value from the device and sends it through the same scaling and
    /// listener calls as the input callback: buttons first, then X, Y, other axes and hats for each
    /// stick.
    /// </summary>
    public override void UpdateValueOfAllElements() {
        HidStick stick;
        HidElement element;
        int value;

        // report the buttons, scaled as the input callback scales them
        for(int i = 0; i < _buttonsList.Count; i++) {
            element = _buttonsList[i];
            value = device.GetElementValue(element);
            // Pressure-sensitive buttons are sent as 0 to 65536; any other button collapses to 1
            // for a positive reading and 0 otherwise.
            _updateDelegate.ElementValueChanged_Button(this, i, element.IsPressureSensitive ? GetCalibratedAxisValue(element, value, true) : (value > 0 ? 1 : 0));
        }

        // go through the sticks
        for(int i = 0; i < _sticksList.Count; i++) {
            stick = _sticksList[i];

            // x-axis
            if(stick.XAxis != null) {
                element = stick.XAxis;
                _updateDelegate.ElementValueChanged_XAxis(this, i, GetCalibratedAxisValue(element, device.GetElementValue(element), false));
            }

            // y-axis
            if(stick.YAxis != null) {
                element = stick.YAxis;
                _updateDelegate.ElementValueChanged_YAxis(this, i, GetCalibratedAxisValue(element, device.GetElementValue(element), false));
            }

            // other axes
            for(int j = 0; j < stick.OtherAxisCount; j++) {
                element = stick.GetOtherAxis(j);
                _updateDelegate.ElementValueChanged_OtherAxis(this, i, j, GetCalibratedAxisValue(element, device.GetElementValue(element), false));
            }

            // povs
            for(int j = 0; j < stick.PovCount; j++) {
                element = stick.GetPov(j);
                _updateDelegate.ElementValueChanged_Pov(this, i, j, GetPovValue(element, device.GetElementValue(element)));
            }
        }
    }

    public override bool IsButtonPressureSensitive(int index) {
        // Any out-of-range index reports false instead of throwing.
        if(index < 0 || index >= this.ButtonCount) return false;
        // Pressure-sensitive buttons are reported as scaled 0 to 65536 values instead of 0 or 1.
        return Buttons[index].IsPressureSensitive;
    }

    public override void Update(Rewired.UpdateLoopType updateLoop) {
        base.Update(updateLoop);
        // The force-feedback device gets its own update on every loop, after the base update.
        if(_deviceFF != null) _deviceFF.Update();
    }

    public override ElementGroup Group {
        get { return ElementGroup.Native; }
    }

    public override Rewired.InputSource Source {
        get { return Rewired.InputSource.OSX; }
    }

    public override int ButtonCount {
        get { return _buttonsList.Count; }
    }

    public override int AxisCount {
        get {
            int total = 0;
            for(int i = 0; i < StickCount; i++) {
                var stick = _sticksList[i];
                if(stick == null) continue;
                // Counts every axis a stick holds, not only the X and Y axes.
                total += stick.AxisCount;
            }
            return total;
        }
    }

    public override int PovCount {
        get {
            int total = 0;
            for(int i = 0; i < StickCount; i++) {
                var stick = _sticksList[i];
                if(stick == null) continue;
                total += stick.PovCount;
            }
            return total;
        }
    }

    public override int LocalMotorCount {
        get {
            if(_deviceFF == null) return 0;
            // Reports the force-feedback device's length as the motor count, or 0 when none was
            // kept.
            return _deviceFF.Length;
        }
    }

    public override bool SupportsVibration {
        // True only when SetupDeviceFF kept a device that implements IVibrationDevice.
        get { return _deviceFF is IVibrationDevice; }
    }

    public override void SetVibration(int motorIndex, float motorLevel, bool stopOtherMotors) {
        if(!SupportsVibration) return; // not setup
        (_deviceFF as IVibrationDevice).SetVibration(motorIndex, motorLevel, stopOtherMotors);
    }

    public override void StopVibration() {
        if(!SupportsVibration) return; // not setup
        (_deviceFF as IVibrationDevice).StopVibration();
    }

    /// <summary>
    /// Managed cleanup happens only when disposing. The input event is unhooked before the lists
    /// are nulled, so no later callback walks the released lists. The flag is set on both paths, so
    /// any second call returns at once.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if(_isDisposed) return;
        if(disposing) {
            if(device != null) device.ValuesAvailable -= HandleInputValueCallback;
            _joystickElements = null;
            _sticksList = null;
            _buttonsList = null;
            if(_deviceFF != null) _deviceFF.Dispose();
        }
        _isDisposed = true;
        base.Dispose(disposing);
    }
    #endregion

    #region Input

    /// <summary>
    /// Each queued value is resolved by cookie in a fixed order: X axes, Y axes, other axes, hats,
    /// then buttons. A cookie found in an earlier search is never checked against later kinds, and
    /// a cookie that matches nothing is dropped.
    /// </summary>
    private void HandleInputValueCallback(HidQueue queue) {
        if(queue == null) return;

        HidValue current = default(HidValue);
        uint cookie;
        int dataValue;
        int stickIndex;
        int elementIndex;
        HidElement element;

        // Iterate over all queued values and report input
        while(queue.TryGetNextValue(ref current)) {
            cookie = current.Cookie;
            dataValue = current.IntegerValue;

            if(FindXAxisElement(out stickIndex, out element, cookie)) {
                _updateDelegate.ElementValueChanged_XAxis(this, stickIndex, GetCalibratedAxisValue(element, dataValue, false));
            } else if(FindYAxisElement(out stickIndex, out element, cookie)) {
                _updateDelegate.ElementValueChanged_YAxis(this, stickIndex, GetCalibratedAxisValue(element, dataValue, false));
            } else if(FindOtherAxisElement(out stickIndex, out elementIndex, out element, cookie)) {
                _updateDelegate.ElementValueChanged_OtherAxis(this, stickIndex, elementIndex, GetCalibratedAxisValue(element, dataValue, false));
            } else if(FindPovElement(out stickIndex, out elementIndex, out element, cookie)) {
                _updateDelegate.ElementValueChanged_Pov(this, stickIndex, elementIndex, GetPovValue(element, dataValue));
            } else {
                // Find the matching button and report input
                for(int j = 0; j < _buttonsList.Count; j++) {
                    element = _buttonsList[j];
                    if(cookie != element.Cookie) continue;
                    if(element.IsPressureSensitive) {
                        // Pressure-sensitive buttons report 0 to 65536 here, matching
                        // UpdateValueOfAllElements.
                        _updateDelegate.ElementValueChanged_Button(this, j, GetCalibratedAxisValue(element, dataValue, true));
                    } else {
                        _updateDelegate.ElementValueChanged_Button(this, j, dataValue > 0 ? 1 : 0);
                    }
                    // Stops at the first button carrying this cookie.
                    break;
                }
            }

            // Every value is released after dispatch, whether or not it matched an element.
            current.Release();
        }
    }

    #endregion

    #region Force Feedback

    /// <summary>
    /// Checks that the service supports force feedback, creates the force-feedback device, and
    /// reads its capabilities. A HapticDevice is kept only for the two checked controller classes
    /// and only with a nonzero axis count. Any error or unsupported device sets failed, and the
    /// cleanup below releases what was acquired.
    /// </summary>
    private void SetupDeviceFF() {

        // This sets up support for simple Xbox 360 gamepad vibration using the 360Controller driver.

        ForceFeedbackCapabilities capabilities = default(ForceFeedbackCapabilities);
        IntPtr ffRef = IntPtr.Zero;
        bool failed = false;

        try {
            if(ForceFeedbackApi.FFIsForceFeedback(device.ServiceId) == EffectResult.Ok) {

                // Attempt to create and initialize FF device
                if(ForceFeedbackApi.FFCreateDevice(device.ServiceId, ref ffRef) != EffectResult.Ok) {
                    failed = true;
                } else {
                    // A success result with a zero reference is routed to the catch below and
                    // treated as failure.
                    if(ffRef == IntPtr.Zero) throw new Exception("ffDeviceRef was null!");
                    if(ForceFeedbackApi.FFDeviceGetForceFeedbackCapabilities(ffRef, out capabilities) != EffectResult.Ok) {
                        failed = true;
                    } else {
                        if(IOKitApi.IOObjectConformsTo(device.ServiceId, "Xbox360ControllerClass") ||
                            IOKitApi.IOObjectConformsTo(device.ServiceId, "Wireless360Controller")) { // Xbox 360 wired or wireless controller
                            if(capabilities.numFfAxes == 0) {
                                // This case leaves _deviceFF null, so the next check marks setup
                                // as failed and the reference is released.
                                Rewired.Logger.LogWarning("Detected a force-feedback capable XBox-compatible gamepad with an invalid motor count. Vibration will be disabled. Make you have installed the latest version of 360Controller driver.");
                            } else {
                                _deviceFF = new HapticDevice(ffRef, capabilities);
                            }
                        }
                        // Also reached by force-feedback devices of other classes, which end up
                        // with no vibration support.
                        if(_deviceFF == null) failed = true; // no supported force-feedback device
                    }
                }
            }
        } catch(System.Exception) {
            failed = true;
        }

        // There was an error setting up force-feedback -- clean up
        if(failed) {
            // When a HapticDevice exists, it is disposed and the raw release below is skipped.
            if(_deviceFF != null) {
                _deviceFF.Dispose();
                _deviceFF = null;
                return;
            }
            // Otherwise the raw reference from FFCreateDevice, if any, is released; errors are
            // ignored and the local is cleared either way.
            if(ffRef != IntPtr.Zero) {
                try {
                    ForceFeedbackApi.FFReleaseDevice(ffRef);
                } catch {
                    // ignore
                } finally {
                    ffRef = IntPtr.Zero;
                }
            }
        }
    }

    #endregion
}

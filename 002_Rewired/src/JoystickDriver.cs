/*
 * Turns a HID device and its driver description into a joystick whose buttons, axes and hats are
 * read by index. The private constructor attaches the driver and output-report handler to the
 * device, sizes per-element buffers from the driver's counts, then subscribes to incoming reports.
 * Each report copies the driver's current element values into those buffers under locks held on
 * the buffers themselves, and the getters take the same locks, so report handling and reads may
 * run on different threads. Update and UpdateFinished move the button set between update loops and
 * clear its per-frame flags; Create returns null instead of throwing.
 */
using System;
using Rewired;
using Rewired.HID;
using Rewired.HID.Drivers;
using Rewired.Utils;

internal sealed class JoystickDriver : HidDevice, IDisposable, IHidDevice, IJoystick {

    private IElementChangeListener _elementChangedDelegate;
    /// <summary>
    /// Holds button state per update loop and is also the lock object for every button read and
    /// write.
    /// </summary>
    private ButtonLoopSet _hidButtons;
    private HidAxisItem[] _hidAxes_wrapped;
    private HidHatItem[] _hidHats_wrapped;
    /// <summary>
    /// Hat positions in degrees, with -1 for a released hat; this array is also the lock object for
    /// hat reads and writes.
    /// </summary>
    private int[] _hidHats_rawValue;
    private HIDAccelerometer[] _accelerometer;
    private HIDGyroscope[] _gyroscope;
    private HIDTouchpad[] _touchpad;
    private int _buttonCount;
    private int _axisCount;
    private int _hatCount;
    private int _accelerometerCount;
    private int _gyroscopeCount;
    private int _touchpadCount;

    private bool _isDisposed;

    //////////////////////////////////////////////////////////////////////////////////

    #region Private Functions

    private JoystickDriver(IoKitHidDevice hidDevice, Rewired.HID.Drivers.HIDDeviceDriver driver, Rewired.HID.HidOutputReportHandler hidOutputReportHandler) : base(hidDevice) {

        // Any failure in attaching, layout or subscribing logs a warning, disposes the partly
        // built object and rethrows, which Create turns into null.
        try {
            if (driver == null) throw new System.ArgumentNullException("driver");

            // Set the HID output report handler for the device.
            hidDevice.AttachDriver(hidOutputReportHandler, driver);

            // Initialize the device layout
            InitializeLayout();

            // Subscribe to incoming input reports
            hidDevice.ReportReceived += OnReportReceived;
        }
        catch {
            Logger.LogWarning("Error creating Custom HID joystick!");
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// Divides the magnitude by 65535, restores the sign and clamps to [-1, 1]. For example, 32767
    /// gives about 0.5, -65535 gives -1, and 70000 is clamped to 1.
    /// </summary>
    private float AxisRawIntValueToScaledFloat(int rawInt) {
        if (rawInt == 0) return 0.0f;
        return MathTools.Clamp(MathTools.Abs(rawInt) / 65535f * MathTools.Sign(rawInt), -1f, 1f);
    }

    /// <summary>
    /// Counts must be read before the buffers are built, because each array and the button set are
    /// sized from them.
    /// </summary>
    private void InitializeLayout() {

        _buttonCount = device.Driver.ButtonCount;

        int i, j;

        _axisCount = device.Driver.AxisCount;

        _hatCount = device.Driver.HatCount;

        _accelerometerCount = device.Driver.AccelerometerCount;

        _gyroscopeCount = device.Driver.GyroscopeCount;

        _touchpadCount = device.Driver.TouchpadCount;

        _hidButtons = new ButtonLoopSet(ReInput.configVars.updateLoop, _buttonCount);

        _hidAxes_wrapped = new HidAxisItem[_axisCount];

        _hidHats_wrapped = new HidHatItem[_hatCount];

        // One raw value per hat.
        _hidHats_rawValue = new int[_hatCount];
        // Until the first report arrives, every hat reads as released.
        ArrayTools.Fill(_hidHats_rawValue, -1); // Default to unpressed state

        // These arrays are the driver's own, so the sensor objects are shared with the driver
        // rather than copied.
        _accelerometer = device.Driver.accelerometers;

        _gyroscope = device.Driver.gyroscopes;

        _touchpad = device.Driver.touchpads;

        for (i = 0; i < _axisCount; i++) {
            // A null driver axis or hat becomes a null wrapped entry. Reports pass over it, so
            // the axis reads 0 and the hat -1.
            _hidAxes_wrapped[i] = WrapHIDAxis(device.Driver.axes[i]);
        }

        for (j = 0; j < _hatCount; j++) {
            _hidHats_wrapped[j] = WrapHIDHat(device.Driver.hats[j]);
        }
    }

    /// <summary>
    /// Copies each button's raw value and timestamp from the driver into the button set for the
    /// current loop.
    /// </summary>
    private void GetButtonsData() {
        if (_buttonCount == 0) return;

        lock (_hidButtons) {
            HIDButton[] buttons = device.Driver.buttons;
            for (int i = 0; i < _buttonCount; i++) {
                // Use the raw value from the button
                _hidButtons.SetValue(i, buttons[i].rawValue, buttons[i].timestamp);
            }
        }
    }

    /// <summary>
    /// Feeds the driver's raw hat value into the wrapped item, then stores the angle the item
    /// derives from it.
    /// </summary>
    private void GetHatData() {
        if (_hatCount == 0) return;
        lock (_hidHats_rawValue) {
            for (int i = 0; i < _hatCount; i++) {
                if (_hidHats_wrapped[i] == null) continue;
                _hidHats_wrapped[i].CurrentValue = (uint)device.Driver.hats[i].rawValue;
                _hidHats_rawValue[i] = _hidHats_wrapped[i].Degrees;
            }
        }
    }

    /// <summary>
    /// Only stores raw values; conversion to a float happens later, when an axis is read.
    /// </summary>
    private void GetAxesData() {
        if (_axisCount == 0) return;
        lock (_hidAxes_wrapped) {
            for (int i = 0; i < _axisCount; i++) {
                if (_hidAxes_wrapped[i] == null) continue;
                _hidAxes_wrapped[i].CurrentValue = (uint)device.Driver.axes[i].rawValue;
            }
        }
    }

    /// <summary>
    /// Builds the item from the axis's report id and HID descriptor fields, passing 0 and whether
    /// the usage is a button usage.
    /// </summary>
    private HidAxisItem WrapHIDAxis(HIDAxis hidAxis) {
        if (hidAxis == null) return null;
        return new HidAxisItem(hidAxis.reportId, hidAxis.hidInfo.usagePage, hidAxis.hidInfo.usage, hidAxis.hidInfo.dataIndex, hidAxis.hidInfo.bitSize, hidAxis.hidInfo.logicalMin, hidAxis.hidInfo.logicalMax, hidAxis.hidInfo.physicalMin, hidAxis.hidInfo.physicalMax, hidAxis.hidInfo.units, hidAxis.hidInfo.unitsExp, 0, HidUsageMapper.IsButtonUsage(hidAxis.hidInfo.usagePage, hidAxis.hidInfo.usage));
    }

    private HidHatItem WrapHIDHat(HIDHat hidHat) {
        if (hidHat == null) return null;
        return new HidHatItem(hidHat.reportId, hidHat.hidInfo.usagePage, hidHat.hidInfo.usage, hidHat.hidInfo.dataIndex, hidHat.hidInfo.bitSize, hidHat.hidInfo.logicalMin, hidHat.hidInfo.logicalMax, hidHat.hidInfo.physicalMin, hidHat.hidInfo.physicalMax, hidHat.hidInfo.units, hidHat.hidInfo.unitsExp, 0);
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Buttons, axes and hats each take their own lock in turn, so a reader may briefly see new
    /// buttons alongside old hats.
    /// </summary>
    private void OnReportReceived() {

        // An input report was received; copy the current state of all elements.

        GetButtonsData();
        GetAxesData();
        GetHatData();
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// Passes false so only the base class's disposing path runs for an object that was never
    /// disposed explicitly.
    /// </summary>
    ~JoystickDriver() {
        Dispose(false);
    }

    protected override void Dispose(bool disposing) {
        // Makes Dispose idempotent, so the constructor's failure path and a later explicit or
        // finalizer call do not dispose twice.
        if (_isDisposed) return; // second Dispose call

        // Set the disposed flag
        _isDisposed = true;

        // Call base Dispose method
        base.Dispose(disposing);
    }

    #endregion

    #region Public Methods

    #region Required Properties and Methods

    public bool[] ButtonValues {
        // Returns the live array without taking the button lock, so its contents can change while
        // the caller reads them.
        get { return _hidButtons.Current.effectiveValue; }
    }

    /// <summary>
    /// Returns the internal array itself, so callers see later report writes and could change
    /// stored values.
    /// </summary>
    public int[] HatValues {
        get { return _hidHats_rawValue; }
    }

    // Determines if the device has any elements.
    public bool HasInput {
        // Accelerometers, gyroscopes and touchpads are not counted, so a device with only sensors
        // reports no input.
        get { return _buttonCount > 0 || _axisCount > 0 || _hatCount > 0; }
    }

    // Determines if the button at an index is pressed.
    // If the index is invalid, returns false
    public bool GetButtonValue(int index) {
        if (index < 0 || index >= _buttonCount) return false;
        lock (_hidButtons) {
            return _hidButtons.Current.effectiveValue[index];
        }
    }

    // Gets an axis value by index.
    // If the index is invalid or the axis is null, returns 0.0f
    public float GetAxisValue(int index) {
        // Bounds and null checks run before the lock; a null wrapped axis reads 0 here.
        if (index < 0 || index >= _axisCount || _hidAxes_wrapped[index] == null) return 0.0f;
        lock (_hidAxes_wrapped) {
            return AxisRawIntValueToScaledFloat(_hidAxes_wrapped[index].ScaledValue);
        }
    }

    /// <summary>
    /// Returns the item's ScaledValue converted to float, without the 65535 scaling and clamping
    /// that GetAxisValue applies.
    /// </summary>
    public float GetAxisValueRaw(int index) {
        if (index < 0 || index >= _axisCount || _hidAxes_wrapped[index] == null) return 0.0f;
        lock (_hidAxes_wrapped) {
            return _hidAxes_wrapped[index].ScaledValue;
        }
    }

    public int GetHatValue(int index) {
        if (index < 0 || index >= _hatCount) return -1;
        lock (_hidHats_rawValue) {
            return _hidHats_rawValue[index];
        }
    }

    /// <summary>
    /// A disposed joystick reports unavailable even when the base device still does.
    /// </summary>
    public override bool IsAvailable { get { return base.IsAvailable && !_isDisposed; } }

    /// <summary>
    /// Two devices match only if the base comparison passes and the other device is also a
    /// JoystickDriver.
    /// </summary>
    public override bool Matches(HidDevice other, bool strict) {
        if (!base.Matches(other, strict)) return false;
        JoystickDriver driver = other as JoystickDriver;
        if (driver == null) return false;

        return true;
    }

    #endregion

    public override void SetElementChangedDelegate(IElementChangeListener elementChangedDelegate) {
        _elementChangedDelegate = elementChangedDelegate;
    }

    // Return value is if the button is pressure sensitive
    public override bool IsButtonPressureSensitive(int index) {
        // Both an out-of-range index and a valid one return false.
        if (index < 0 || index >= _buttonCount) return false;
        return false;
    }

    public override void Update(UpdateLoopType updateLoop) {
        base.Update(updateLoop);

        // The button set is told which loop is now active, under the same lock the report handler
        // uses when writing buttons.
        lock (_hidButtons) {
            _hidButtons.SetUpdateLoop(updateLoop);
        }

        // Each gyroscope is advanced per loop; the count comes from the driver, while the array is
        // the driver's own gyroscopes array.
        for (int i = 0; i < _gyroscopeCount; i++) {
            _gyroscope[i].Update(updateLoop);
        }
    }

    public override void UpdateFinished() {
        base.UpdateFinished();
        // Clearing the per-frame flags after the loop finishes prevents a press from being seen
        // again in the next frame.
        lock (_hidButtons) {
            _hidButtons.Current.ClearWasTrueThisFrame();
        }
    }

    public override ElementGroup Group {
        get { return ElementGroup.Driver; }
    }

    public override InputSource Source {
        get { return (InputSource)49; }
    }

    public override int ButtonCount {
        get { return _buttonCount; }
    }

    public override int AxisCount {
        get { return _axisCount; }
    }

    public override int PovCount {
        get { return _hatCount; }
    }

    public override bool SupportsVibration {
        // Both vibration properties reflect the driver's motor count.
        get { return device.Driver.VibrationMotorCount > 0; }
    }

    public override int LocalMotorCount {
        get { return device.Driver.VibrationMotorCount; }
    }

    public override void SetVibration(int motorIndex, float motorLevel, bool stopOtherMotors) {
    }

    public override void StopVibration() {
    }

    #endregion

    //////////////////////////////////////////////////////////////////////////////////
    #region Factory Method

    // Returns a new instance if the device could be created, otherwise null

    public static JoystickDriver Create(IoKitHidDevice hidDevice, Rewired.HID.Drivers.HIDDeviceDriver driver, Rewired.HID.HidOutputReportHandler hidOutputReportHandler) {
        // A null device or driver yields null without attempting construction, and a constructor
        // exception is also turned into null.
        if (hidDevice == null || driver == null) return null;

        try { return new JoystickDriver(hidDevice, driver, hidOutputReportHandler); }
        catch { return null; }
    }

    #endregion
}

/*
 * Shows a live text readout of the connected HID joysticks and their current element states,
 * rebuilt on every Update. Initialize creates a HidDeviceMonitor whose element-change callback
 * writes values into per-device DeviceSnapshot objects. Its device-update and detach callbacks
 * only set a rescan flag, which the next Update consumes by rebuilding the snapshot list and
 * resetting the selection to 0. Update then rebuilds outputText from scratch, appending label =
 * value lines through AddLine, and assigns it to the GUIText. OnDestroy disposes the monitor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.Interfaces;
using Rewired.Internal;
using Rewired.Utils;

internal sealed class OSXElementIdentifierTool : IElementIdentifierTool {

    private Rewired.Internal.GUIText textOutput;
    private HidDeviceMonitor deviceMonitor;
    /// <summary>
    /// Text buffer rebuilt on every Update. AddLine appends to it, and it is written to textOutput
    /// once with only the header and again at the end.
    /// </summary>
    private string outputText;
    /// <summary>
    /// Index into devices of the device shown in detail. Key presses can push it out of range, and
    /// Update wraps it back before any lookup.
    /// </summary>
    private int selectedIndex;
    /// <summary>
    /// Set by the monitor callbacks and cleared by Update, so the device list is rebuilt from
    /// Update rather than inside a callback.
    /// </summary>
    private bool rescanRequested;
    /// <summary>
    /// Null until the first rescan. Update treats null as zero devices.
    /// </summary>
    private List<DeviceSnapshot> devices;

    public void Initialize(Rewired.Internal.GUIText guiText) {
        // Initialize must run before Update, which writes to textOutput without a null check.
        textOutput = guiText;
        // b) Watch for hot-plugging joysticks.
        deviceMonitor = new HidDeviceMonitor(true, true, OnElementValueChanged, OnDeviceUpdate, OnDeviceDetached);
    }

    public void Start() {
    }

    public void Update() {
        // The header is published at once so that, when there are no devices and Update returns
        // early, the display shows only the header.
        outputText = "OSX Joystick Element Identifier\n\n";
        textOutput.text = outputText;

        // Several rescan requests in one frame collapse into a single rebuild here. The selection
        // restarts at the first device because old indices may no longer match.
        if (rescanRequested == true) {
            RebuildDeviceList();
            rescanRequested = false;
            selectedIndex = 0;
        }

        if (ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Equals) || ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Plus) || ReInput.controllers.Keyboard.GetKeyDown(KeyCode.KeypadPlus)) {
            selectedIndex++;
        }

        if (ReInput.controllers.Keyboard.GetKeyDown(KeyCode.KeypadMinus) || ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Minus)) {
            selectedIndex--;
        }

        int deviceCount = ((this.devices == null) ? 0 : this.devices.Count);

        // This returns before the wrap step, so with no devices selectedIndex keeps whatever value
        // the key presses gave it.
        if (deviceCount == 0) {
            return;
        }

        // Wrap example: with 3 devices, pressing - at 0 gives -1, which becomes 2; pressing + at 2
        // gives 3, which becomes 0.
        if (this.selectedIndex < 0) {
            this.selectedIndex = deviceCount - 1;
        } else if (this.selectedIndex >= deviceCount) {
            this.selectedIndex = 0;
        }

        if (deviceCount > 0) {
            outputText = string.Concat(outputText, deviceCount, " connected devices:\n");
        }
        for (int i = 0; i < deviceCount; i++) {
            outputText = outputText + this.devices[i].Joystick.ProductName + "\n";
        }
        outputText += "\n";

        // The index was wrapped into 0..deviceCount-1 just above, so this lookup stays in range.
        DeviceSnapshot current = this.devices[this.selectedIndex];
        outputText = this.outputText + 
                    "Current OSX device " + selectedIndex + ": " + current.Joystick.ProductName + "\n";
        outputText += "(Press + or - to change monitored device id.)\n\n";

        AddLine("Product Name", current.Joystick.ProductName);
        AddLine("Manufacturer", current.Joystick.Manufacturer);
        AddLine("Vendor Id", current.Joystick.VendorId);
        AddLine("Product Id", current.Joystick.ProductId);
        AddLine("Serial Number", current.Joystick.SerialNumber);
        outputText += "\n";

        // The stick count exists only on the Native group, so the cast is made only for that group.
        if (current.Joystick.Group == ElementGroup.Native) {
            AddLine("Stick Count", ((JoystickFactory)current.Joystick).StickCount);
        }
        AddLine("Axis Count", current.Joystick.AxisCount);
        AddLine("Button Count", current.Joystick.ButtonCount);
        AddLine("Hat Count", current.Joystick.PovCount);
        outputText += "\n";

        // Native devices show the cached stick state that the element callbacks keep up to date.
        // Driver devices are queried directly each frame instead.
        if (current.Joystick.Group == ElementGroup.Native) {
            for (int j = 0; j < current.StickCount; j++) {
                DeviceSnapshot.StickState stick = current.Sticks[j];
                string prefix = "Stick " + j;
                string axisPrefix = prefix + " Axis ";
                AddLine(axisPrefix + "X:", stick.AxisX);
                AddLine(axisPrefix + "Y:", stick.AxisY);
                for (int l = 0; l < stick.AxisCount; l++) {
                    AddLine(axisPrefix + "Other " + l, stick.AxisValues[l]);
                }
                string hatPrefix = prefix + " Hat ";
                for (int k = 0; k < stick.HatCount; k++) {
                    AddLine(hatPrefix + k, stick.HatValues[k]);
                }
            }
        } else if (current.Joystick.Group == ElementGroup.Driver) {
            for (int m = 0; m < current.Joystick.AxisCount; m++) {
                // Prints GetAxisValue followed by GetAxisValueRaw in parentheses, e.g. "0.5
                // (16384)".
                AddLine(" Axis " + m + ":", ((JoystickDriver)current.Joystick).GetAxisValue(m) + " (" + ((JoystickDriver)current.Joystick).GetAxisValueRaw(m) + ")");
            }
            for (int n = 0; n < current.Joystick.PovCount; n++) {
                AddLine(" Hat " + n + ":", ((JoystickDriver)current.Joystick).GetHatValue(n));
            }
        }

        // Builds a comma-separated list. Pressure-sensitive buttons show their index and pressure
        // to two decimals, and other buttons show only their index, e.g. "0, 3: 0.50".
        string pressedButtons = "";
        // Buttons is null when ButtonCount is 0, but the loop body then never runs.
        for (int k = 0; k < current.ButtonCount; k++) {
            if (current.Buttons[k].IsPressureSensitive) {
                float pressure = current.Buttons[k].Pressure;
                if (pressure != 0f) {
                    if (pressedButtons != "") pressedButtons += ", ";
                    pressedButtons += k + ": " + pressure.ToString("f2");
                }
            } else {
                if (current.Buttons[k].IsPressed) {
                    if (pressedButtons != "") pressedButtons += ", ";
                    pressedButtons += k;
                }
            }
        }
        AddLine("Buttons ", pressedButtons);

        textOutput.text = outputText;
    }

    private void AddLine(string label, object value) {
        // A null value prints as NULL, so callers may pass possibly-null device strings.
        if (value == null)
            value = "NULL";

        outputText = this.outputText + label + " = " + value.ToString() + "\n";
    }

    public void OnDestroy() {
        if (deviceMonitor != null) {
            // Nulling the field after Dispose makes a second OnDestroy call do nothing.
            deviceMonitor.Dispose();
            deviceMonitor = null;
        }
    }


    private void RebuildDeviceList()
    {
        RebuildDeviceList(GetConnectedDevices());
    }
    //Builds a new collection of monitored Joysticks
    private void RebuildDeviceList(List<HidDevice> hidDevices)
    {
        // The list is replaced outright, so values held by the old snapshots are dropped. New
        // snapshots start with axes at 0, hats at -1 and buttons released.
        devices = new List<DeviceSnapshot>();
        for(int i = 0; i<hidDevices.Count; i++)
        {
            devices.Add(new DeviceSnapshot(hidDevices[i]));

            string strFound = "Found joystick! :\n";
            strFound += "ProductName: \"" + hidDevices[i].ProductName + "\"\n";
            strFound += "Manufacturer: \"" + hidDevices[i].Manufacturer + "\"";

            Rewired.Logger.Log(strFound);
        }
    }
    private List<HidDevice> GetConnectedDevices()
    {
        // The count is refreshed before the devices are read, so attached and removed devices are
        // reflected. The result is copied into a new list.
        deviceMonitor.RefreshDeviceCount();
        return new List<HidDevice>(deviceMonitor.GetDevices());
    }

    /// <summary>
    /// Only sets the flag. The rebuild happens on the next Update.
    /// </summary>
    public void RequestRescan() {
        rescanRequested = true;
    }

    public void RequestRescanOnChange() {
        rescanRequested = true;
    }

    /// <summary>
    /// Matches snapshots by reference to the reporting joystick and forwards the value to each
    /// match. The integer kind is cast to ElementKind, so 0 means XAxis through 4 for Button.
    /// </summary>
    private void OnElementValueChanged(IJoystick joystick, int elementKind, int stickIndex, int elementIndex, int value) {
        if (joystick == null)
        {
            return;
        }
        for (int i = 0; i < this.devices.Count; i++)
        {
            // Is this effected the joystick we're monitoring?
            if (this.devices[i].Joystick != joystick)
            {
                continue;
            }
            this.devices[i].ApplyElementValue((ElementKind)elementKind, stickIndex, elementIndex, value);
        }
    }

    private void OnDeviceUpdate() {
        RequestRescan();
    }

    private void OnDeviceDetached() {
        RequestRescanOnChange();
    }

    /// <summary>
    /// The member order fixes the integer codes that OnElementValueChanged receives from the
    /// monitor, so reordering changes their meaning.
    /// </summary>
    private enum ElementKind {
        XAxis,
        YAxis,
        OtherAxis,
        Hat,
        Button
    }

    /// <summary>
    /// Holds the last reported element values for one device, filled only through
    /// ApplyElementValue. Counts are captured once at construction, so a device whose layout
    /// changes needs a rescan.
    /// </summary>
    private class DeviceSnapshot
    {
        public class StickState
        {
            /// <summary>
            /// Arrays are allocated only for nonzero counts and stay null otherwise. Hats start at
            /// -1, and the display shows this value until the first hat event arrives.
            /// </summary>
            public StickState(HidStick stick)
            {
                HasXAxis = (stick.XAxis != null);
                HasYAxis = (stick.YAxis != null);
                AxisCount = stick.OtherAxisCount;
                HatCount = stick.PovCount;
                if (AxisCount > 0)
                {
                    AxisValues = new int[AxisCount];
                }
                if (HatCount > 0)
                {
                    HatValues = new int[HatCount];
                    for (int i = 0; i < HatCount; i++)
                    {
                        HatValues[i] = -1;
                    }
                }
            }
            //Assigns Other Axis
            public void SetAxisValue(int index, int value)
            {
                // Because the range check runs first, a null AxisValues array is never indexed:
                // when AxisCount is 0, every index fails the check.
                if (index < 0 || index >= AxisCount)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                AxisValues[index] = value;
            }
            //Assigns Hat
            public void SetHatValue(int index, int value)
            {
                if (index < 0 || index >= HatCount)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                HatValues[index] = value;
            }
            public readonly bool HasXAxis;
            public readonly bool HasYAxis;
            public readonly int AxisCount;
            public readonly int HatCount;
            public int AxisX;
            public int AxisY;
            public readonly int[] AxisValues;
            public readonly int[] HatValues;
        }
        public class ButtonState
        {
            public ButtonState(bool isPressureSensitive)
            {
                IsPressureSensitive = isPressureSensitive;
            }
            /// <summary>
            /// Copies the state but not IsPressureSensitive, which is readonly. A null source
            /// leaves this button unchanged.
            /// </summary>
            public void CopyFrom(DeviceSnapshot.ButtonState other)
            {
                if(other == null){return;}
                rawValue = other.rawValue;
                Pressure = other.Pressure;
                IsPressed = other.IsPressed;
            }
            public readonly bool IsPressureSensitive;
            public float Pressure;
            public bool IsPressed;
            private int rawValue;
            /// <summary>
            /// Setting Value derives Pressure and IsPressed. For a pressure-sensitive button, 32768
            /// gives pressure 0.5 and pressed, 131072 clamps to 1, and 0 or less gives 0 and
            /// released. For any other button, every positive value means pressed with pressure 1.
            /// </summary>
            public int Value {
                get { return rawValue; }
                set {
                    rawValue = value;
                    if (IsPressureSensitive)
                    {
                        if (value <= 0)
                        {
                            Pressure = 0;
                            IsPressed = false;
                            return;
                        }
                        Pressure = MathTools.Clamp(value/65536f, 0, 1);
                        IsPressed = true;
                        return;
                    }
                    IsPressed = (value>0)?true:false;
                    Pressure = IsPressed?1:0;
                }
            }
        }

        /// <summary>
        /// Both start at -1 in the constructor.
        /// </summary>
        public int CurrentIndex;
        public int LastIndex;
        public readonly HidDevice Joystick;
        public readonly int StickCount;
        public int AxisCount;
        public int HatCount;
        public int ButtonCount;
        public int ButtonEnd;
        public int AxisEnd;
        public int HatEnd;
        public int HatBitEnd;
        public readonly ButtonState[] Buttons;
        public readonly StickState[] Sticks;

        public DeviceSnapshot(HidDevice joy)
        {
            Joystick = joy;
            // Only Native-group devices have sticks. For other groups StickCount is 0 and Sticks
            // stays null.
            StickCount = (joy.Group == ElementGroup.Native)?((JoystickFactory)joy).StickCount:0;
            AxisCount = joy.AxisCount;
            HatCount = joy.PovCount;
            ButtonCount = joy.ButtonCount;
            // These end markers are fixed from the counts at construction and are not updated
            // afterwards.
            AxisEnd = this.AxisCount;
            HatEnd = this.ButtonCount;
            HatBitEnd = this.HatCount;
            CurrentIndex = -1;
            LastIndex = -1;
            if (StickCount > 0 && joy.Group == ElementGroup.Native)
            {
                Sticks = new StickState[StickCount];
                for(int i = 0; i < StickCount; i++)
                {
                    Sticks[i] = new StickState(((JoystickFactory)joy).GetStick(i));
                }
            }
            // Counts each hat as eight extra slots after the real buttons, e.g. 12 buttons and 1
            // hat give 20.
            ButtonEnd = this.ButtonCount + this.HatCount * 8;
            // Returning early leaves Buttons null for a device with no buttons. SetButtonValue's
            // range check then rejects every index.
            if (ButtonCount <= 0)
            {
                return;
            }
            Buttons = new ButtonState[ButtonCount];
            for(int j = 0; j < ButtonCount; j++)
            {
                Buttons[j] = new ButtonState(joy.IsButtonPressureSensitive(j));
            }
        }

        /// <summary>
        /// Any kind outside ElementKind throws.
        /// </summary>
        public void ApplyElementValue(ElementKind kind, int stickIndex, int elementIndex, int value)
        {
            // The stick index is checked before the kind, even for buttons, so every event must
            // carry a stick index from 0 to StickCount-1. The event is then dispatched by kind.
            if(stickIndex < 0 || stickIndex >= StickCount)
            {
                throw new ArgumentOutOfRangeException("stickIndex");
            }
            StickState stick = Sticks[stickIndex];
            if(kind == ElementKind.Button)
            {
                SetButtonValue(elementIndex, value);
                return;
            }
            if (kind == ElementKind.XAxis)
            {
                // An X or Y value for a stick that lacks that axis throws, rather than being
                // stored in an unused field.
                if (!stick.HasXAxis)
                {
                    throw new Exception("Stick " + stickIndex + " has no X-Axis but a value was assigned to it!");
                }
                stick.AxisX = value;
                return;
            }
            if (kind == ElementKind.YAxis)
            {
                if (!stick.HasYAxis)
                {
                    throw new Exception("Stick " + stickIndex + " has no Y-Axis but a value was assigned to it!");
                }
                stick.AxisY = value;
                return;
            }
            if (kind == ElementKind.OtherAxis)
            {
                stick.SetAxisValue(elementIndex, value);
                return;
            }
            // Any kind that reaches this point and is not Hat is outside the enum, so it throws.
            if (kind != ElementKind.Hat)
            {
                throw new ArgumentOutOfRangeException("kind");
            }
            stick.SetHatValue(elementIndex, value);
        }

        private void SetButtonValue(int index, int value)
        {
            if (index < 0 || index >= ButtonCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            Buttons[index].Value = value;
        }

        /// <summary>
        /// Returns null for an index outside 0 to StickCount-1, and also for 4 or more, so at most
        /// the first four sticks are ever returned.
        /// </summary>
        private StickState GetStickState(int index)
        {
            if (index >= 0)
            {
                if (index < StickCount)
                {
                    if (index >= 4)
                    {
                        return null;
                    }
                    return Sticks[index];
                }
            }
            return null;
        }
    }
}

/*
 * Drives a two-motor force-feedback device by sending escape commands through one shared native
 * request whose input pointer is fixed to a two-byte motor buffer. Motor levels are clamped to
 * Data and marked dirty. Commit either enqueues a byte pair for a worker callback or, under the
 * lock, primes and writes the buffer directly. Update re-sends non-zero levels once a 1.5 s
 * cooldown has passed. The worker re-primes the device every 5 s of real time before transmitting.
 * Every buffer write and command share syncRoot, so a command never sees another caller's
 * half-written bytes.
 */
using Rewired;
using Rewired.Utils;
using Rewired.Utils.Classes.Data;
using Rewired.Utils.Classes.Utility;
using System;
using System.Runtime.InteropServices;

internal class HapticDevice : VibrationDeviceBase, IVibrationDevice {

    #region Constants

    /// <summary>
    /// Indices into Data; the same indices are the byte slots in nativeMotorBuffer.
    /// </summary>
    private const int leftMotor = 0;
    private const int rightMotor = 1;
    private const int vibrationQueueLength = 2;

    /// <summary>
    /// Seconds added to unscaledTime after each commit, so Update re-sends active motors at most
    /// this often.
    /// </summary>
    private const float impulseTime = 1.5f;
    /// <summary>
    /// Seconds of real time after which the worker re-sends Initialize before its next transmit.
    /// </summary>
    private const float vibrationTimeout = 5f;

    private const int workerQueueRate = 60;

    // Bytes of the motor buffer that each escape command sends.
    private const uint INITIALIZE_INPUT_SIZE = 0x1;
    private const uint TRANSMIT_INPUT_SIZE = 0x2;
    private const uint WRITE_BYTE_INPUT_SIZE = 0x1;
    private const uint SHUTDOWN_INPUT_SIZE = 0x0;

    private enum StepIndex : byte {
        Step0 = 0,
        Step1 = 1,
        Step2 = 2,
        Step3 = 3,
        Step4 = 4,
        Step5 = 5,
        Step6 = 6,
        Step7 = 7,
        Step8 = 8,
        Step9 = 9,
        Step10 = 10,
        Step11 = 11
    }

    /// <summary>
    /// Each value is written as-is into the request's command field.
    /// </summary>
    private enum EscapeCommand : uint {
        Initialize = 0,
        Transmit = 1,
        WriteByte = 2,
        Shutdown = 3
    }
    #endregion

    #region Private Fields
    private double cooldownValue;
    private double commitTimeout;
    private object syncRoot;

    private bool disposed = false;

    private Rewired.Utils.Classes.Data.NativeBuffer nativeMotorBuffer;
    private Rewired.Utils.Classes.Data.NativeBuffer nativeChangeRequest;
    private ThreadedMessageQueue<MotorFrame> vibrationMessageQueue;
    #endregion


    #region Constructors

    /// <summary>
    /// The order matters: syncRoot, the motor buffer and the request must all exist before
    /// _PrimeVibrationQueue, which locks and issues a command. The request's input pointer is set
    /// once to the motor buffer, so later commands only change its size and command fields.
    /// </summary>
    public unsafe HapticDevice(IntPtr deviceRef, ForceFeedbackCapabilities capabilities) : base(deviceRef, capabilities) {
        try {
            syncRoot = new object();

            nativeMotorBuffer = new NativeBuffer(vibrationQueueLength);
            nativeChangeRequest = new NativeBuffer(Marshal.SizeOf(typeof(EscapeRequest)));
            EscapeRequest* changeRequest = (EscapeRequest*)(void*)nativeChangeRequest.Pointer;
            changeRequest->dwSize = (uint)Marshal.SizeOf(typeof(EscapeRequest));
            changeRequest->lpvInBuffer = (IntPtr)nativeMotorBuffer;

            _PrimeVibrationQueue();

            commitTimeout = ReInput.realTime + vibrationTimeout;
            vibrationMessageQueue = new ThreadedMessageQueue<MotorFrame>(1, workerQueueRate, 0, false, _ScheduleVibrations);
        } catch (Exception) {
            throw;
        }
    }
    #endregion


    #region IVibrationDevice
    public void SetMotorLevels(float left, float right) {
        if (!HasDevice) { return; }
        if (Length < 1) { return; }
        Data[leftMotor] = Rewired.Utils.MathTools.Clamp01(left);
        if (Length > 1) { Data[rightMotor] = Rewired.Utils.MathTools.Clamp01(right); }
        IsDirty = true;
    }

    /// <summary>
    /// The byte goes to slot 0, and WriteByte sends a one-byte input, so slot 1 is not sent.
    /// </summary>
    public void QueueRawMotorByte(byte flushCmd) {
        if (!HasDevice) { return; }
        lock (syncRoot) {
            nativeMotorBuffer.Write(flushCmd, 0);
            _CommitPlatformCommand(EscapeCommand.WriteByte);
        }
    }

    public void SendStopCommand() {
        if (!HasDevice) {
            return;
        }
        lock (syncRoot) {
            _CommitPlatformCommand(EscapeCommand.Shutdown);
        }
    }
    #endregion

    #region Overrides and vibration control
    /// <summary>
    /// Checked every update so that motors left running are sent to the device again after each
    /// cooldown.
    /// </summary>
    public override void Update() {
        base.Update();

        _CommitNonThreadSafe();
    }

    /// <summary>
    /// The frame is enqueued before base.Commit runs.
    /// </summary>
    protected override void Commit() {
        _CommitVibrationValues(true);
        base.Commit();
    }

    public void SetVibration(int index, float value, bool stopOtherMotors) {
        if (!HasDevice) { return; }
        // An out-of-range index is ignored, and when it is, the other motors are not cleared
        // either.
        if (index < 0 || index >= Length) { return; }

        // Set to 0.0 for all other motors to emulate old behavior, if so directed
        if (stopOtherMotors) {
            Array.Clear(Data, 0, Data.Length);
        }
        // Clamp to [0.0, 1.0]
        Data[index] = Rewired.Utils.MathTools.Clamp01(value);
        // The vibration values haven't been written over HID, yet.
        IsDirty = true;
    }

    /// <summary>
    /// Goes through Commit, so the zeros reach the device through the worker queue rather than
    /// directly.
    /// </summary>
    public void StopVibration() {
        if (!HasDevice) { return; }
        if (Length < 1) { return; }

        Array.Clear(Data, 0, Data.Length);
        // Force an update.
        Commit();
    }

    /// <summary>
    /// Data is cleared first, so this always sends zeros. Monitor locks are re-entrant, so the
    /// nested locks in the direct path do not block this thread.
    /// </summary>
    public void CommitImmediately() {
        if (!HasDevice) { return; }
        if (Length < 1) { return; }
        Array.Clear(Data, 0, Data.Length);

        // Lock before so that prime and commit are grouped atomically.
        lock (syncRoot) {
            base.Commit();
            _CommitVibrationValues(false);
        }
    }
    #endregion


    #region Queueing Methods

    // Either hands the values to the worker thread or writes them to the device directly.
    private void _CommitVibrationValues(bool useWorkerThread = true) {
        if ((!HasDevice) || (Length < 1)) { return; }

        if (useWorkerThread) {
            // Levels are scaled to bytes by truncation. For example, 0.5 gives (int)127.5 = 127,
            // 1.0 gives 255, and a missing second motor sends 0.
            float primaryMotor = (Length > 0) ? Data[leftMotor] : 0f;
            float secondaryMotor = (Length > 1) ? Data[rightMotor] : 0f;
            MotorFrame pair = new MotorFrame(
                (byte)MathTools.Clamp((int)(primaryMotor * byte.MaxValue), byte.MinValue, byte.MaxValue),
                (byte)MathTools.Clamp((int)(secondaryMotor * byte.MaxValue), byte.MinValue, byte.MaxValue)
            );
            vibrationMessageQueue.Enqueue(pair);
        } else {
            lock (syncRoot) {
                _PrimeVibrationQueue();
                // The loop is bounded by both lengths, so a device with one motor writes only slot
                // 0, and slot 1 keeps the value written there earlier.
                for (int i = 0; i < nativeMotorBuffer.Length && i < Data.Length; i++) {
                    nativeMotorBuffer.Write((byte)MathTools.Clamp((int)(Data[i] * byte.MaxValue), byte.MinValue, byte.MaxValue), i);
                }
                _CommitPlatformCommand(EscapeCommand.Transmit);
            }
        }

        // Each commit, queued or direct, restarts the cooldown.
        cooldownValue = Rewired.ReInput.unscaledTime + impulseTime;
    }


    private void _PrimeVibrationQueue() {
        lock (syncRoot) {
            nativeMotorBuffer[0] = (byte)1;
            _CommitPlatformCommand(EscapeCommand.Initialize);
        }
    }

    // Re-sends the current values once the cooldown has elapsed while any motor is still active.
    private void _CommitNonThreadSafe() {
        if (!HasDevice) { return; }
        if (Length < 1) { return; }
        // The cooldown is reset only by commits, so a commit made elsewhere also delays this
        // re-send.
        if (ReInput.unscaledTime < cooldownValue) { return; }

        bool anyActive = false;
        for (int i = 0; i < Data.Length; i++) {
            if (Data[i] < 0f || MathTools.Approximately(Data[i], 0f)) { continue; }
            anyActive = true;
            break;
        }
        if (!anyActive) { return; }

        Commit();
    }
    #endregion


    #region Queueing Threads

    // Writes a pair of motor values to the device on the worker thread.
    private void _ScheduleVibrations(MotorFrame pair) {
        // This runs as the queue's callback and takes syncRoot, so it serialises with direct
        // commits and raw byte writes.
        double currentTimestamp;
        lock (syncRoot) {
            currentTimestamp = ReInput.realTime;

            // Re-initialize the device queue once the timeout has passed.
            if (currentTimestamp >= commitTimeout) {
                _PrimeVibrationQueue();
                commitTimeout = currentTimestamp + vibrationTimeout;
            }

            // Both slots are filled, because Transmit sends a two-byte input.
            nativeMotorBuffer[0] = pair.MotorLeft;
            nativeMotorBuffer[1] = pair.MotorRight;

            _CommitPlatformCommand(EscapeCommand.Transmit);
        }
    }
    #endregion

    #region Commit Methods
    /// <summary>
    /// The request struct is shared by every command, so its size and command fields are set and
    /// sent inside the lock. An exception from the native call is caught and discarded, so callers
    /// carry on with no failure signal.
    /// </summary>
    private unsafe void _CommitPlatformCommand(EscapeCommand cmd) {
        if (!HasDevice) { return; }
        EscapeRequest* changeRequest;
        lock (syncRoot) {
            changeRequest = (EscapeRequest*)(void*)nativeChangeRequest.Pointer;
            changeRequest->cbInBuffer = GetInputSize(cmd);
            changeRequest->dwCommand = (uint)cmd;
            try {
                ForceFeedbackApi.FFDeviceEscape(DeviceHandle, (IntPtr)nativeChangeRequest);
            } catch (Exception) {
            }
        }
    }
    #endregion


    #region Enum Conversion Helpers
    /// <summary>
    /// Gives the number of motor-buffer bytes each command sends. Shutdown sends none, and a value
    /// outside the enum throws.
    /// </summary>
    private uint GetInputSize(EscapeCommand cmd) {
        switch (cmd) {
            case EscapeCommand.Initialize: {
                    return INITIALIZE_INPUT_SIZE;
                }
            case EscapeCommand.Transmit: {
                    return TRANSMIT_INPUT_SIZE;
                }
            case EscapeCommand.WriteByte: {
                    return WRITE_BYTE_INPUT_SIZE;
                }
            case EscapeCommand.Shutdown: {
                    return SHUTDOWN_INPUT_SIZE;
                }
            default:
                throw new ArgumentOutOfRangeException("cmd");
        }
    }
    #endregion


    #region Dtor

    ~HapticDevice() {
        Dispose(false);
    }

    /// <summary>
    /// On an explicit dispose, the queue is disposed first. CommitImmediately then writes zeros
    /// directly, which needs both native buffers, so they are freed only afterwards. When called
    /// from the finalizer, only the flag is set and base.Dispose runs.
    /// </summary>
    protected override void Dispose(bool fromDisposeCall) {
        if (disposed) { return; }

        if (fromDisposeCall) {
            if (vibrationMessageQueue != null) { vibrationMessageQueue.Dispose(); }
            CommitImmediately();

            lock (syncRoot) {
                if (nativeMotorBuffer != null) { nativeMotorBuffer.Dispose(); }
                if (nativeChangeRequest != null) { nativeChangeRequest.Dispose(); }
            }
        }

        disposed = true;

        base.Dispose(fromDisposeCall);
    }
    #endregion

    #region Struct
    /// <summary>
    /// The byte pair passed from Commit to the worker callback, already scaled to 0–255.
    /// </summary>
    private struct MotorFrame {
        public byte MotorLeft;
        public byte MotorRight;

        public MotorFrame(byte motorLeft, byte motorRight) {
            this.MotorLeft = motorLeft;
            this.MotorRight = motorRight;
        }
    }
    #endregion
}

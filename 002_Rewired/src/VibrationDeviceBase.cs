using System;

abstract class VibrationDeviceBase : IDisposable, IForceFeedbackDevice {
    protected IntPtr DeviceHandle;
    protected ForceFeedbackCapabilities Capabilities;
    protected IntPtr ffEffect;
    protected float[] Data;
    protected bool IsDirty;
    bool disposed;
    protected bool HasDevice {
        get { return this.DeviceHandle != IntPtr.Zero; }
    }
    protected bool HasContext {
        get { return this.ffEffect != IntPtr.Zero; }
    }
    public int Length {
        get { return (int)Capabilities.numFfAxes; }
    }
    // ForceFeedbackDevice reads the members above under these names.
    protected int motorCount { get { return Length; } }
    protected float[] motorValues { get { return Data; } }
    protected bool isDirty { set { IsDirty = value; } }
    protected IntPtr ffDeviceRef { get { return DeviceHandle; } }
    protected ref IntPtr effectRef { get { return ref ffEffect; } }
    protected bool isForceFeedbackSupported { get { return HasDevice; } }
    protected bool isForceFeedbackDeviceOpen { get { return HasContext; } }
    public VibrationDeviceBase(IntPtr deviceRef, ForceFeedbackCapabilities capabilities) {
        this.DeviceHandle = deviceRef;
        this.Capabilities = capabilities;
        // One vibration level per motor, indexed by motor.
        this.Data = new float[(int)capabilities.numFfAxes];
    }
    public virtual void Update() {
        // Commit runs only when a change is pending.
        if(IsDirty) Commit();
    }
    protected virtual void Commit() {
        IsDirty = false;
    }
    protected virtual bool ReleaseFFDevice() {
        try {
            return ForceFeedbackApi.FFReleaseDevice(this.DeviceHandle) == EffectResult.NO_ERROR;
        } 
        catch {
          // ignore
        }
        finally {
            // Cleared even when the release throws or fails, so the same handle is never passed to
            // FFReleaseDevice twice.
            this.DeviceHandle = IntPtr.Zero;
        }
        return false;
    }
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    ~VibrationDeviceBase() {
        Dispose(false);
    }
    protected virtual void Dispose(bool disposing) {
        // Repeated Dispose calls return here, so the device is released once.
        if(this.disposed) return;
        ReleaseFFDevice();
        this.disposed = true;
    }
}

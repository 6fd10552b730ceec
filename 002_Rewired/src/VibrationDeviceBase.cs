/*
 * Wraps a native force-feedback device handle and keeps one float per force-feedback axis. Update
 * calls Commit only while IsDirty is set, and derived classes can override Commit. Dispose, or the
 * finalizer, releases the handle at most once.
 */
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
    protected bool HasEffect {
        get { return this.ffEffect != IntPtr.Zero; }
    }
    public int Length {
        get { return (int)Capabilities.numFfAxes; }
    }
    public VibrationDeviceBase(IntPtr deviceRef, ForceFeedbackCapabilities capabilities) {
        this.DeviceHandle = deviceRef;
        this.Capabilities = capabilities;
        // Data has one entry per force-feedback axis, so its size always equals Length.
        this.Data = new float[(int)capabilities.numFfAxes];
    }
    public virtual void Update() {
        if(IsDirty) Commit();
    }
    protected virtual void Commit() {
        IsDirty = false;
    }
    protected virtual bool ReleaseFFDevice() {
        try {
            return ForceFeedbackApi.FFReleaseDevice(this.DeviceHandle) == EffectResult.Ok;
        } 
        catch {
          // ignore
        }
        finally {
            // The handle is cleared even when the release fails or throws, so HasDevice becomes
            // false either way.
            this.DeviceHandle = IntPtr.Zero;
        }
        // Reached only when the release call threw.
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
        // Later calls do nothing, so the device is not released twice.
        if(this.disposed) return;
        ReleaseFFDevice();
        this.disposed = true;
    }
}

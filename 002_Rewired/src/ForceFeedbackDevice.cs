using System;
using System.Runtime.InteropServices;
using Rewired.Utils;

internal class ForceFeedbackDevice : VibrationDeviceBase,IVibrationDevice
{
    public ForceFeedbackDevice(IntPtr deviceRef, ForceFeedbackCapabilities capabilities)
        : base(deviceRef, capabilities)
    {
    }
    protected override void Commit()
    {
        ApplyVibration();
        base.Commit();
    }
    protected override bool ReleaseFFDevice()
    {
        ReleaseEffect();
        return base.ReleaseFFDevice();
    }
    /// <summary>
    /// Out-of-range indices and unsupported devices are ignored silently; the value is only stored
    /// and marked dirty, and reaches hardware on the next Commit.
    /// </summary>
    public void SetVibration(int index, float intensity, bool stopOthers)
    {
        if (index < 0 || index >= motorCount) return;
        if (!isForceFeedbackSupported) return;
        // With stopOthers every other motor is zeroed before this one is set, so only this motor
        // keeps a value.
        if (stopOthers) Array.Clear(motorValues, 0, motorValues.Length);
        motorValues[index] = MathTools.Clamp01(intensity);
        isDirty = true;
    }
    public void StopVibration()
    {
        if (!isForceFeedbackSupported) return;
        if (motorCount == 0) return;
        Array.Clear(motorValues, 0, motorValues.Length);
        StopEffect();
        ReleaseEffect();
    }
    /// <summary>
    /// Each apply releases the previous effect and creates a new one, so only one effect exists per
    /// device at a time.
    /// </summary>
    private void ApplyVibration()
    {
        if (!isForceFeedbackSupported) return;
        if (motorCount == 0) return;
        // Must run before the create call, which overwrites effectRef and would otherwise lose the
        // old effect.
        ReleaseEffect();
        var ffef = new ForceFeedbackEffect();
        var ffed = new ConstantForce();
        {
            ffef.dwDuration = uint.MaxValue;
            ffef.dwSize = (uint)Marshal.SizeOf(ffef);
            // Only the first motor drives the effect; intensity 0.5 gives magnitude 5000, clamped
            // to 0..10000.
            ffed.Magnitude = MathTools.Clamp((int)(motorValues[0] * 10000), 0, 10000);
            // Pinned so the native create call can read the constant-force data through the raw
            // address stored in lpvTypeSpecificParams.
            var constants = GCHandle.Alloc(ffed, GCHandleType.Pinned);
            try
            {
                ffef.lpvTypeSpecificParams = constants.AddrOfPinnedObject();
                if (ForceFeedbackNative.FFDeviceCreateEffect(ffDeviceRef, EffectGuid.ConstantForce, ref ffef, ref effectRef) != 0 || effectRef == IntPtr.Zero) throw new Exception();
            }
            catch
            {
                // On any failure the partial effect is released and nothing is started.
                ReleaseEffect();
                return;
            }
            finally
            {
                GC.KeepAlive(constants);
                constants.Free();
            }
            DownloadEffect();
        }
        // Starts the new effect once with no extra flags.
        StartEffect(1, EffectStartFlags.None);
    }
    private bool StartEffect(uint iterations, EffectStartFlags flags)
    {
        if (!isForceFeedbackSupported || !isForceFeedbackDeviceOpen) return false;
        try { return ForceFeedbackNative.FFEffectStart(effectRef, iterations, flags) == EffectResult.Ok; } catch {}
        return false;
    }
    private bool StopEffect()
    {
        if (!isForceFeedbackSupported || !isForceFeedbackDeviceOpen) return false;
        try { return ForceFeedbackNative.FFEffectStop(effectRef) == EffectResult.Ok; } catch {}
        return false;
    }
    private bool UnloadEffect()
    {
        if (!isForceFeedbackSupported || !isForceFeedbackDeviceOpen) return false;
        try { return ForceFeedbackNative.FFEffectUnload(effectRef) == EffectResult.Ok; } catch {}
        return false;
    }
    private bool DownloadEffect()
    {
        if (!isForceFeedbackSupported || !isForceFeedbackDeviceOpen) return false;
        try { return ForceFeedbackNative.FFEffectDownload(effectRef) == EffectResult.Ok; } catch {}
        return false;
    }
    private bool ReleaseEffect()
    {
        if (!isForceFeedbackSupported || !isForceFeedbackDeviceOpen) return false;
        UnloadEffect();
        try { return ForceFeedbackNative.FFDeviceReleaseEffect(ffDeviceRef, effectRef) == EffectResult.Ok; }
        catch {}
        finally
        {
            // Cleared even when release throws or fails, so later calls never reuse a stale effect
            // handle.
            effectRef = IntPtr.Zero;
        }
        return false;
    }
}

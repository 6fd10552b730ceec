/*
 * Drives a force-feedback device with one constant-force effect whose strength comes only from the
 * first intensity slot. SetVibration stores clamped intensities and marks the device dirty. Commit
 * then calls ApplyVibration, which releases any existing effect, creates a fresh one from Data[0],
 * downloads it and starts it. StopVibration clears every slot, then stops and releases the effect.
 * Native calls are wrapped so that failures return false instead of throwing, and the shared
 * ffEffect handle is zeroed whenever an effect is released.
 */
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
        // Pending intensities are sent to the device before the base commit runs.
        ApplyVibration();
        base.Commit();
    }
    protected override bool ReleaseFFDevice()
    {
        // The effect is released before the base releases the device it belongs to.
        ReleaseEffect();
        return base.ReleaseFFDevice();
    }
    public void SetVibration(int index, float intensity, bool stopOthers)
    {
        if (index < 0 || index >= Length) return;
        if (!HasDevice) return;
        // With stopOthers set, all slots are zeroed first, so only the given index keeps a value.
        if (stopOthers) Array.Clear(Data, 0, Data.Length);
        Data[index] = MathTools.Clamp01(intensity);
        IsDirty = true;
    }
    public void StopVibration()
    {
        if (!HasDevice) return;
        if (Length == 0) return;
        Array.Clear(Data, 0, Data.Length);
        StopEffect();
        ReleaseEffect();
    }
    private void ApplyVibration()
    {
        if (!HasDevice) return;
        if (Length == 0) return;
        // Must run before the create call, which overwrites ffEffect and would otherwise lose the
        // old effect.
        ReleaseEffect();
        var effect = new ForceFeedbackEffect();
        var constantForce = new ConstantForce();
        {
            effect.dwDuration = uint.MaxValue;
            effect.dwSize = (uint)Marshal.SizeOf(effect);
            // The 0..1 intensity is scaled to 0..10000, so 0.5 gives 5000 and 1.0 gives 10000.
            constantForce.Magnitude = MathTools.Clamp((int)(Data[0] * 10000), 0, 10000);
            // Pinned so the native create call can read the constant-force data through the raw
            // address stored in lpvTypeSpecificParams.
            var constants = GCHandle.Alloc(constantForce, GCHandleType.Pinned);
            try
            {
                effect.lpvTypeSpecificParams = constants.AddrOfPinnedObject();
                // A failed result or a null handle is turned into an exception so that the catch
                // block handles both cases.
                if (ForceFeedbackApi.FFDeviceCreateEffect(DeviceHandle, EffectGuid.ConstantForce, ref effect, ref ffEffect) != EffectResult.Ok || ffEffect == IntPtr.Zero) throw new Exception();
            }
            catch
            {
                ReleaseEffect();
                return;
            }
            finally
            {
                // The pinned buffer stays alive until the native call has returned, and it is then
                // unpinned whether or not creation succeeded.
                GC.KeepAlive(constants);
                constants.Free();
            }
            DownloadEffect();
        }
        // The effect runs for one iteration, and its duration is set to uint.MaxValue.
        StartEffect(1, EffectStartFlags.None);
    }
    private bool StartEffect(uint iterations, EffectStartFlags flags)
    {
        if (!HasDevice || !HasEffect) return false;
        try { return ForceFeedbackApi.FFEffectStart(ffEffect, iterations, flags) == EffectResult.Ok; } catch {}
        return false;
    }
    private bool StopEffect()
    {
        if (!HasDevice || !HasEffect) return false;
        try { return ForceFeedbackApi.FFEffectStop(ffEffect) == EffectResult.Ok; } catch {}
        return false;
    }
    private bool UnloadEffect()
    {
        if (!HasDevice || !HasEffect) return false;
        try { return ForceFeedbackApi.FFEffectUnload(ffEffect) == EffectResult.Ok; } catch {}
        return false;
    }
    private bool DownloadEffect()
    {
        if (!HasDevice || !HasEffect) return false;
        try { return ForceFeedbackApi.FFEffectDownload(ffEffect) == EffectResult.Ok; } catch {}
        return false;
    }
    private bool ReleaseEffect()
    {
        if (!HasDevice || !HasEffect) return false;
        // The effect is unloaded from the device before its handle is released.
        UnloadEffect();
        try { return ForceFeedbackApi.FFDeviceReleaseEffect(DeviceHandle, ffEffect) == EffectResult.Ok; }
        catch {}
        finally
        {
            // The handle is cleared whatever the native call returns or throws.
            ffEffect = IntPtr.Zero;
        }
        return false;
    }
}

/*
 * Keeps a macOS system from idling while controller input keeps arriving. Callers report input
 * with HadInput and call Update regularly. The static constructor picks one strategy from the OS
 * version. On 10.7 and later, a power-management assertion is created once new input is seen and
 * released after 30 seconds without input. On older systems, UpdateSystemActivity is called at
 * most once every 30 seconds while new input arrives. Dispose, or the finalizer, releases any held
 * assertion and turns later calls into no-ops.
 */
using System;
using System.Runtime.InteropServices;

namespace Rewired.OSX
{
    public class SystemSleepHelper : IDisposable
    {
        const uint kIOPMNullAssertionID = 0;
        const uint kIOPMUserActiveLocal = 255;

        [DllImport("/System/Library/Frameworks/CoreServices.framework/Frameworks/OSServices.framework/OSServices", CallingConvention = CallingConvention.Cdecl)]
        [CustomObfuscation(rename = false)]
        static extern Int16 UpdateSystemActivity(Byte OverallAct);

        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", CallingConvention = CallingConvention.Cdecl)]
        [CustomObfuscation(rename = false)]
        static extern IntPtr /* IOReturn */ IOPMAssertionRelease(UInt32 AssertionID);

        enum AssertionKind : byte
        {
            Default = 0x00,
            Idle = 0x01,
            Network = 0x02,
            User = 0x03,
            Disk = 0x04
        }

        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", CallingConvention = CallingConvention.Cdecl)]
        [CustomObfuscation(rename = false)]
        static extern IntPtr /* IOReturn */ IOPMAssertionCreateWithDescription(IntPtr AssertionType, IntPtr Name, IntPtr Details, IntPtr HumanReadableReason, IntPtr LocalizationBundlePath, Double Timeout, IntPtr /* CFStringRef */ TimeoutAction, out UInt32 AssertionID);

        /// <summary>
        /// IOReturn success is zero, and native results are compared against this value.
        /// </summary>
        static IntPtr ioReturnSuccess = IntPtr.Zero;

        static readonly CfStringKey assertionName = new CfStringKey("Controller Input");
        /// <summary>
        /// Assigned only when assertions are used, so it stays null on the legacy path, which never
        /// reads it.
        /// </summary>
        static readonly CfStringKey assertionType;

        static readonly bool useAssertions;

        /// <summary>
        /// For example, 10.6 selects the legacy path, while 10.7 and 11.x select assertions.
        /// </summary>
        static SystemSleepHelper()
        {
            Version version = System.Environment.OSVersion.Version;
            if (version.Major > 10)
            {
                useAssertions = true;
            }
            else if (version.Major == 10)
            {
                useAssertions = (version.Minor >= 7);
            }
            else
            {
                useAssertions = false;
            }

            if (useAssertions)
            {
                assertionType = new CfStringKey("PreventUserIdleDisplaySleep");
            }
        }

        /// <summary>
        /// Both times start at 0 on the global stopwatch, so input counts as new only when it was
        /// recorded after the last activity report or release.
        /// </summary>
        Double lastInputTime;
        Double lastActivityTime;
        Boolean assertionActive;
        UInt32 assertionId;
        Boolean disposed;

        /// <summary>
        /// Only records the time; the native calls happen on the next Update.
        /// </summary>
        public void HadInput()
        {
            if (disposed) return;
            lastInputTime = Rewired.Utils.Classes.Utility.Stopwatch.Global.elapsedSeconds;
        }

        public void Update()
        {
            if (disposed) return;
            if (useAssertions)
            {
                UpdateAssertion();
            }
            else
            {
                UpdateLegacy();
            }
        }

        private void UpdateLegacy()
        {
            Double now = Rewired.Utils.Classes.Utility.Stopwatch.Global.elapsedSeconds;
            // With input at 40 s and the last report at 10 s, a call at 40 s reports, since 30 s
            // have passed. Input at 45 s then waits until 70 s before it is reported.
            if (lastInputTime > lastActivityTime && now - lastActivityTime >= 30d)
            {
                UpdateSystemActivity(0);
                lastActivityTime = now;
            }
        }

        private void UpdateAssertion()
        {
            if (assertionActive)
            {
                // With the last input at 100 s, the assertion is released on the first Update at
                // or after 130 s.
                if (Rewired.Utils.Classes.Utility.Stopwatch.Global.elapsedSeconds - lastInputTime >= 30d)
                {
                    ReleaseAssertion();
                }
            }
            else
            {
                // After a release, lastActivityTime holds the release time, so only input after
                // the release creates a new assertion.
                if (lastInputTime > lastActivityTime)
                {
                    CreateAssertion();
                }
            }
        }

        private void CreateAssertion()
        {
            if (assertionActive) return;
            // The timeout is 0 and the detail strings are zero. On failure, assertionActive stays
            // false, so the next Update tries again while the input is still newer than
            // lastActivityTime.
            IntPtr result = IOPMAssertionCreateWithDescription((IntPtr)assertionType, (IntPtr)assertionName, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0d, IntPtr.Zero, out assertionId);
            if (result == ioReturnSuccess)
            {
                assertionActive = true;
            }
        }

        private void ReleaseAssertion()
        {
            if (!assertionActive)
            {
                return;
            }

            // If the release fails, the assertion stays marked active, and a later Update tries to
            // release it again.
            IntPtr result = IOPMAssertionRelease(assertionId);
            if (result == ioReturnSuccess)
            {
                assertionActive = false;
                lastActivityTime = Rewired.Utils.Classes.Utility.Stopwatch.Global.elapsedSeconds;
                assertionId = kIOPMNullAssertionID;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose(bool) is guarded by the disposed flag, so a repeated or finalizer call does
            // nothing after the first.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposed) return;

            // The assertion is released on Dispose and by the finalizer alike.
            if (useAssertions)
            {
                ReleaseAssertion();
            }

            // Set even if the release failed; after this, Update returns at once, so no further
            // release is attempted.
            disposed = true;
        }

        ~SystemSleepHelper()
        {
            Dispose(false);
        }
    }
}

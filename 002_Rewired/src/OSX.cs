/*
 * Sorts a HID device's axis and hat-switch elements into a fixed order and reads their changes
 * through a native IOKit HID queue. HidStick places incoming elements into an X slot, a Y slot, a
 * list of other axes and a list of hat switches, and GetOrderedElements flattens them in that
 * order. HidQueue wraps a native queue made for one device. Callers add elements, set a callback,
 * then call ScheduleOnRunLoop to start delivery, and TryGetNextValue drains pending values without
 * waiting. The static native callback finds its managed queue through the id registered with
 * ObjectInstanceTracker, and HidUsage is an immutable page and id pair whose names come from a
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired.Utils.Classes.Utility;
using System.Runtime.InteropServices;
using Rewired.Utils.Attributes;

// Axis and hat switch elements of a HID device
internal sealed class HidStick
{
    /// <summary>
    /// Each of the X and Y slots holds at most one element. The first qualifying element claims the
    /// slot, and later matches go to otherAxisElements.
    /// </summary>
    HidElement xAxisElement;
    HidElement yAxisElement;
    /// <summary>
    /// Kept in insertion order, which sets both the GetOtherAxis index and the position in
    /// GetOrderedElements.
    /// </summary>
    List<HidElement> otherAxisElements;
    List<HidElement> povElements;

    public HidStick()
    {
        xAxisElement = null;
        yAxisElement = null;
        otherAxisElements = new List<HidElement>();
        povElements = new List<HidElement>();
    }

    ~HidStick()
    {
        ReleaseElements();
    }

    public void ReleaseElements()
    {
        xAxisElement = null;
        yAxisElement = null;
        otherAxisElements = null;
        povElements = null;
    }

    /// <summary>
    /// Returns false when the usage page is not an axis page. Fixed-range elements become axes.
    /// Elements without a fixed range are kept only if they are hat switches. For example, a first
    /// fixed-range element with page 1 and usage 48 fills the X slot, and a second one falls
    /// through to the other axes.
    /// </summary>
    public bool TryAddElement(HidElement element)
    {
        bool added = false;
        HidUsage usage = element.Usage;
        ushort usagePage = usage.UsagePage;
        if (!HidUsageMapper.IsAxisPage(usagePage))
        {
            return false;
        }
        ushort usageId = usage.UsageId;
        if (element.HasFixedRange)
        {
            if (usagePage == 1)
            {
                switch (usageId)
                {
                    case 48:
                        {
                            if (xAxisElement == null)
                            {
                                xAxisElement = element;
                                added = true;
                            }
                            break;
                        }
                    case 49:
                        {
                            if (yAxisElement == null)
                            {
                                yAxisElement = element;
                                added = true;
                            }
                            break;
                        }
                }
                // Catches page 1 usages other than 48 and 49, and also a 48 or 49 whose slot is
                // already taken.
                if (!added)
                {
                    otherAxisElements.Add(element);
                    added = true;
                }
            }
            else
            {
                otherAxisElements.Add(element);
                added = true;
            }
        }
        else
        {
            if (HidUsageMapper.IsHatSwitch(usagePage, usageId))
            {
                povElements.Add(element);
                added = true;
            }
        }
        return added;
    }

    /// <summary>
    /// Builds a new list on each call in the order X, Y, other axes, then hat switches. With X
    /// present, no Y, two other axes and one hat switch, the result is [X, other0, other1, pov0].
    /// </summary>
    public List<HidElement> GetOrderedElements()
    {
        List<HidElement> ordered = new List<HidElement>();
        if (xAxisElement != null)
        {
            ordered.Add(xAxisElement);
        }
        if (yAxisElement != null)
        {
            ordered.Add(yAxisElement);
        }
        {
            int i = 0;
            while (i < otherAxisElements.Count)
            {
                ordered.Add(otherAxisElements[i]);
                i++;
            }
        }
        {
            int j = 0;
            while (j < povElements.Count)
            {
                ordered.Add(povElements[j]);
                j++;
            }
        }
        return ordered;
    }

    public HidElement XAxis
    {
        get
        {
            return xAxisElement;
        }
    }

    public HidElement YAxis
    {
        get
        {
            return yAxisElement;
        }
    }

    public int OtherAxisCount
    {
        get
        {
            return otherAxisElements.Count;
        }
    }

    public HidElement GetOtherAxis(int index)
    {
        return otherAxisElements[index];
    }

    /// <summary>
    /// Counts axes only; hat switches are reported through PovCount.
    /// </summary>
    public int AxisCount
    {
        get
        {
            return otherAxisElements.Count + (xAxisElement == null ? 0 : 1) +
                (yAxisElement == null ? 0 : 1);
        }
    }

    public int PovCount
    {
        get
        {
            return povElements.Count;
        }
    }

    public HidElement GetPov(int index)
    {
        return povElements[index];
    }

    public bool HasAnyElements
    {
        get
        {
            if (xAxisElement != null)
            {
                return true;
            }
            if (yAxisElement != null)
            {
                return true;
            }
            if (otherAxisElements.Count > 0)
            {
                return true;
            }
            if (povElements.Count > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Prints each usage in decimal and lowercase hex on indented lines. It returns an empty string
    /// when nothing has been added. Other-axis and POV numbers are list indexes, so a skipped null
    /// entry leaves a gap in the numbering.
    /// </summary>
    public string GetDescription()
    {
        string description = "";
        if (xAxisElement != null)
        {
            description = description + "    X Axis:\n        usagePage = " + xAxisElement.Usage.UsagePage + " (0x" + xAxisElement.Usage.UsagePage.ToString("x") + ")\n        usage = " + xAxisElement.Usage.UsageId + " (0x" + xAxisElement.Usage.UsageId.ToString("x") + ")\n";
        }
        if (yAxisElement != null)
        {
            description = description + "    Y Axis:\n        usagePage = " + yAxisElement.Usage.UsagePage + " (0x" + yAxisElement.Usage.UsagePage.ToString("x") + ")\n        usage = " + yAxisElement.Usage.UsageId + " (0x" + yAxisElement.Usage.UsageId.ToString("x") + ")\n";
        }
        {
            int i = 0;
            while (i < otherAxisElements.Count)
            {
                HidElement element = otherAxisElements[i];
                if (element != null)
                {
                    description = description + "    Other Axis " + i + ":\n        usagePage = " + element.Usage.UsagePage + " (0x" + element.Usage.UsagePage.ToString("x") + ")\n        usage = " + element.Usage.UsageId + " (0x" + element.Usage.UsageId.ToString("x") + ")\n";
                }
                i++;
            }
        }
        {
            int j = 0;
            while (j < povElements.Count)
            {
                HidElement pov = povElements[j];
                if (pov != null)
                {
                    description = description + "    POV " + j + ":\n        usagePage = " + pov.Usage.UsagePage + " (0x" + pov.Usage.UsagePage.ToString("x") + ")\n        usage = " + pov.Usage.UsageId + " (0x" + pov.Usage.UsageId.ToString("x") + ")\n";
                }
                j++;
            }
        }
        return description;
    }
}

// HID Queue
internal sealed class HidQueue : IDisposable
{
    /// <summary>
    /// Cdecl matches the C calling convention of the IOKit value-available callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void ValueAvailableCallback(IntPtr context, int result, IntPtr sender);

    private IntPtr queueRef;
    /// <summary>
    /// Holds a retained run loop reference while the queue is started, and is released in Stop.
    /// </summary>
    private IntPtr runLoopRef;

    private bool isStarted;
    private System.Action<HidQueue> valueCallback;

    private readonly uint instanceId;

    /// <summary>
    /// Keeping the delegate in a field keeps it reachable by the garbage collector for as long as
    /// native code holds the function pointer made from it.
    /// </summary>
    private ValueAvailableCallback nativeCallback;

    private bool isDisposed;

    /// <summary>
    /// Registration happens before the try block, so the catch path's Dispose can unregister the id
    /// before it rethrows. A queue is only attached when native creation returned a non-zero
    /// reference.
    /// </summary>
    private HidQueue(IntPtr hidDeviceRef, uint size)
    {
        instanceId = ObjectInstanceTracker.Default.Register(this);
        try
        {
            if (hidDeviceRef == IntPtr.Zero)
            {
                throw new ArgumentNullException("hidDeviceRef");
            }
            queueRef = IOKitHidApi.IOHIDQueueCreate(CoreFoundationNative.kCFAllocatorDefault, hidDeviceRef, (CoreFoundationIndex)size, IOKitHidApi.NoOptions);
            if (queueRef != IntPtr.Zero)
            {
                IOKitHidApi.AttachQueue(hidDeviceRef, queueRef);
            }
        }
        catch
        {
            Rewired.Logger.LogWarning("Error creating HID queue!");
            Dispose();
            throw;
        }
    }

    public bool IsStarted
    {
        get
        {
            return isStarted;
        }
    }

    public void AddElement(HidElement element)
    {
        if (element == null)
        {
            return;
        }
        if (element.ElementRef == IntPtr.Zero)
        {
            return;
        }
        try
        {
            IOKitHidApi.IOHIDQueueAddElement(queueRef, element.ElementRef);
        }
        catch
        {
        }
    }

    public void AddElements(List<HidElement> elements)
    {
        AddElements(elements, false);
    }

    /// <summary>
    /// Children are added through the one-argument overload, so only one level below each listed
    /// element is included.
    /// </summary>
    public void AddElements(List<HidElement> elements, bool includeChildren)
    {
        if (elements == null)
        {
            return;
        }
        {
            int i = 0;
            while (i < elements.Count)
            {
                HidElement element = elements[i];
                AddElement(element);
                if (includeChildren)
                {
                    AddElements(element.Children);
                }
                i++;
            }
        }
    }

    public void SetValueCallback(System.Action<HidQueue> callback)
    {
        valueCallback = callback;
    }

    public void ScheduleOnCurrentRunLoop()
    {
        try
        {
            ScheduleOnRunLoop(CoreFoundationNative.CFRunLoopGetCurrent());
        }
        catch
        {
        }
    }

    /// <summary>
    /// Does nothing if the queue is already started. The callback is registered before the queue is
    /// scheduled and started. A failure at any step returns with isStarted still false, so the call
    /// can be retried.
    /// </summary>
    public void ScheduleOnRunLoop(IntPtr runLoop)
    {
        if (isStarted)
        {
            return;
        }
        try
        {
            runLoopRef = CoreFoundationNative.CFRetain(runLoop);
        }
        catch
        {
            return;
        }
        if (nativeCallback == null)
        {
            nativeCallback = OnValueAvailable;
        }
        try
        {
            // The context pointer carries the tracker id rather than a managed reference, and
            // OnValueAvailable uses it to find this instance.
            IOKitHidApi.IOHIDQueueRegisterValueAvailableCallback(queueRef, Marshal.GetFunctionPointerForDelegate(nativeCallback), new IntPtr((int)instanceId));
            IOKitHidApi.IOHIDQueueScheduleWithRunLoop(queueRef, runLoopRef, CoreFoundationNative.kCFRunLoopDefaultMode);
            IOKitHidApi.IOHIDQueueStart(queueRef);
        }
        catch
        {
            if (runLoopRef != IntPtr.Zero)
            {
                CoreFoundationNative.CFRelease(runLoopRef);
            }
            return;
        }
        isStarted = true;
    }

    /// <summary>
    /// Native errors are swallowed, and the state is reset regardless, so a later ScheduleOnRunLoop
    /// can start the queue again.
    /// </summary>
    public void Stop()
    {
        if (!isStarted)
        {
            return;
        }
        try
        {
            IOKitHidApi.IOHIDQueueUnscheduleFromRunLoop(queueRef, runLoopRef, CoreFoundationNative.kCFRunLoopDefaultMode);
            IOKitHidApi.IOHIDQueueStop(queueRef);
            CoreFoundationNative.CFRelease(runLoopRef);
        }
        catch
        {
        }
        runLoopRef = IntPtr.Zero;
        isStarted = false;
    }

    /// <summary>
    /// A timeout of zero makes this non-blocking. It returns false both when no value is pending
    /// and when the native call throws, and it leaves the value untouched in those cases.
    /// </summary>
    public bool TryGetNextValue(ref HidValue value)
    {
        IntPtr valueRef;
        try
        {
            valueRef = IOKitHidApi.IOHIDQueueCopyNextValueWithTimeout(queueRef, 0d);
        }
        catch
        {
            return false;
        }
        if (valueRef == IntPtr.Zero)
        {
            return false;
        }
        value.SetValueRef(valueRef);
        return true;
    }

    /// <summary>
    /// Static so native code can call it without a managed instance. Queues that were already
    /// unregistered are ignored because the tracker lookup fails.
    /// </summary>
    [MonoPInvokeCallback(typeof(ValueAvailableCallback))]
    private static void OnValueAvailable(IntPtr context, int result, IntPtr sender)
    {
        HidQueue queue;
        if (ObjectInstanceTracker.Default.TryGetInstance((uint)context.ToInt32(), out queue))
        {
            queue.valueCallback(queue);
        }
    }

    /// <summary>
    /// The finalizer path only marks the object disposed. The native queue, the run loop retain and
    /// the tracker entry are released only through an explicit Dispose.
    /// </summary>
    ~HidQueue()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The isDisposed guard makes repeated Dispose calls harmless. Stop runs before the queue is
    /// released so that it is unscheduled while its reference is still valid.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (isDisposed)
        {
            return;
        }
        if (disposing)
        {
            Stop();
            if (queueRef != IntPtr.Zero)
            {
                CoreFoundationNative.CFRelease(queueRef);
                queueRef = IntPtr.Zero;
            }
            ObjectInstanceTracker.Default.Unregister(instanceId);
        }
        isDisposed = true;
    }

    /// <summary>
    /// Returns null instead of throwing, both for a zero device reference and for any failure
    /// during construction.
    /// </summary>
    public static HidQueue Create(IntPtr hidDeviceRef, uint size)
    {
        if (hidDeviceRef == IntPtr.Zero)
        {
            return null;
        }
        try
        {
            return new HidQueue(hidDeviceRef, size);
        }
        catch
        {
            return null;
        }
    }
}

// HID Usage
internal sealed class HidUsage
{
    private ushort usagePage;
    private ushort usageId;

    public static HidUsage Create(ushort usagePage, ushort usageId)
    {
        return new HidUsage(usagePage, usageId);
    }

    public HidUsage(ushort usagePage, ushort usageId)
    {
        this.usagePage = usagePage;
        this.usageId = usageId;
    }

    public ushort UsagePage
    {
        get
        {
            return usagePage;
        }
    }

    public ushort UsageId
    {
        get
        {
            return usageId;
        }
    }

    public string UsageName
    {
        get
        {
            HidUsageLookup lookup = HidUsageLookup.Instance;
            return lookup.GetUsageName(usagePage, usageId);
        }
    }

    public string FullDescription
    {
        get
        {
            // For example, page 1 with usage 48 gives the looked-up name followed by " (0x1 :
            // 0x30)". The hex here is uppercase, unlike the lowercase hex in
            // HidStick.GetDescription.
            return string.Format("{0} (0x{1:X} : 0x{2:X})", UsageName, usagePage, usageId);
        }
    }

    public string Label
    {
        get
        {
            return string.Format("HID Usage: {0}", UsageName);
        }
    }

    public bool Matches(ushort page, ushort id)
    {
        return (usagePage == page && usageId == id);
    }
}

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Receives a device's raw input reports, for devices read through a HID driver. The native
/// callback copies each report with its time; the per-frame poll raises the report event for
/// each, on the update thread.
/// </summary>
internal sealed class HidReportListener : IDisposable
{
	private struct Report
	{
		public uint id;
		public byte[] data;
		public double time;
	}

	private readonly IntPtr deviceRef;
	private readonly int reportSize;
	private IntPtr reportBuffer;
	private IntPtr runLoop;
	// Held so that the function pointer given to IOKit stays valid.
	private IOKitHidApi.ReportCallback callback;
	private readonly Queue<Report> reports = new Queue<Report>();

	// Raised per report: report id, report bytes, length, time received.
	public event Action<uint, IntPtr, int, double> InputReportReceived;

	public HidReportListener(IntPtr hidDeviceRef, int maxInputReportSize)
	{
		deviceRef = hidDeviceRef;
		reportSize = maxInputReportSize;
		reportBuffer = Marshal.AllocHGlobal(reportSize);
	}

	// Starts receiving: registers the report callback and schedules the device on this run loop.
	public void Start()
	{
		if (runLoop != IntPtr.Zero) return;
		callback = OnReport;
		IOKitHidApi.IOHIDDeviceRegisterInputReportCallback(deviceRef, reportBuffer, (CoreFoundationIndex)reportSize, callback, IntPtr.Zero);
		runLoop = CoreFoundationNative.CFRetain(CoreFoundationNative.CFRunLoopGetCurrent());
		IOKitHidApi.IOHIDDeviceScheduleWithRunLoop(deviceRef, runLoop, CoreFoundationNative.kCFRunLoopDefaultMode);
	}

	// Stops receiving.
	public void Stop()
	{
		if (runLoop == IntPtr.Zero) return;
		IOKitHidApi.IOHIDDeviceUnscheduleFromRunLoop(deviceRef, runLoop, CoreFoundationNative.kCFRunLoopDefaultMode);
		CoreFoundationNative.CFRelease(runLoop);
		runLoop = IntPtr.Zero;
	}

	// Hands on the reports received since the last call.
	public unsafe void Poll()
	{
		while (true)
		{
			Report report;
			lock (reports)
			{
				if (reports.Count == 0) return;
				report = reports.Dequeue();
			}
			Action<uint, IntPtr, int, double> handler = InputReportReceived;
			if (handler == null) continue;
			fixed (byte* data = report.data)
			{
				handler(report.id, (IntPtr)data, report.data.Length, report.time);
			}
		}
	}

	private void OnReport(IntPtr context, int result, IntPtr sender, HidDeviceKeys.ReportType type, uint reportID, IntPtr report, CoreFoundationIndex reportLength)
	{
		Report received;
		received.id = reportID;
		received.data = new byte[(int)reportLength];
		received.time = Rewired.ReInput.realTime;
		Marshal.Copy(report, received.data, 0, received.data.Length);
		lock (reports)
		{
			reports.Enqueue(received);
		}
	}

	public void Dispose()
	{
		Stop();
		if (reportBuffer == IntPtr.Zero) return;
		Marshal.FreeHGlobal(reportBuffer);
		reportBuffer = IntPtr.Zero;
	}
}

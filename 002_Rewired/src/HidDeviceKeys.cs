/// <summary>
/// IOKit's HID property keys as CFStrings, and the IOKit HID enum values the plug-in passes.
/// </summary>
internal static class HidDeviceKeys
{
	public static readonly CfStringKey DeviceUsagePage = new CfStringKey("DeviceUsagePage");
	public static readonly CfStringKey DeviceUsage = new CfStringKey("DeviceUsage");
	public static readonly CfStringKey pbfEpNHMEVWJYSsqABCBAuPUAGda = new CfStringKey("Product");
	public static readonly CfStringKey iaETuLLeUwpisKQatQCpQeUYRQx = new CfStringKey("Manufacturer");
	public static readonly CfStringKey TusFtfadloknIdvtCCTsjdYxsztp = new CfStringKey("SerialNumber");
	public static readonly CfStringKey qcmAlKvsUsBTwUUdfSkblYHAnaV = new CfStringKey("Transport");
	public static readonly CfStringKey sNFKGnYaDMxqduKNRGMpWwdgKTS = new CfStringKey("VendorID");
	public static readonly CfStringKey dbQcGgkIKckvGcBECgVYEXHFjIbo = new CfStringKey("ProductID");
	public static readonly CfStringKey wYUmhqvuOtmvaEGUftwjzmEEyqw = new CfStringKey("VersionNumber");
	public static readonly CfStringKey WgOiHciRjsaxEXJvxWJRvfouiAh = new CfStringKey("LocationID");
	public static readonly CfStringKey AZAxbEeiEEwPtKoFnYnvuLxmAOX = new CfStringKey("PrimaryUsagePage");
	public static readonly CfStringKey QRZWhuSDQusUcodZqLQmlmNyrnh = new CfStringKey("PrimaryUsage");
	public static readonly CfStringKey MCORUOcdTbhsogDlqorvTKdcfQTz = new CfStringKey("MaxInputReportSize");
	public static readonly CfStringKey bFuAEMlHQCvspdfknlvzSxKvhFH = new CfStringKey("MaxOutputReportSize");

	// IOHIDReportType: 1 is kIOHIDReportTypeOutput.
	public enum ReportType
	{
		IqqSDaSKvVJpRmnNKovdcMpjezp = 1
	}

	// IOHIDElementType: 513 is kIOHIDElementTypeCollection.
	public enum ElementType
	{
		JcphWzReVfbczpqqNGabPqDkRec = 513
	}
}

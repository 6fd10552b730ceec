/// <summary>
/// IOKit's HID property keys as CFStrings, and the IOKit HID enum values the plug-in passes.
/// </summary>
internal static class HidDeviceKeys
{
	/// <summary>
	/// These are static fields, so all of them are created together when HidDeviceKeys is first
	/// used. Each passes as a CFStringRef through CfStringKey's implicit conversion, for example as
	/// a key to CFDictionaryGetValue.
	/// </summary>
	public static readonly CfStringKey DeviceUsagePage = new CfStringKey("DeviceUsagePage");
	public static readonly CfStringKey DeviceUsage = new CfStringKey("DeviceUsage");
	public static readonly CfStringKey Product = new CfStringKey("Product");
	public static readonly CfStringKey Manufacturer = new CfStringKey("Manufacturer");
	public static readonly CfStringKey SerialNumber = new CfStringKey("SerialNumber");
	public static readonly CfStringKey Transport = new CfStringKey("Transport");
	/// <summary>
	/// In IOKit's property tables the values under these ID and number keys are CFNumbers.
	/// </summary>
	public static readonly CfStringKey VendorID = new CfStringKey("VendorID");
	public static readonly CfStringKey ProductID = new CfStringKey("ProductID");
	public static readonly CfStringKey VersionNumber = new CfStringKey("VersionNumber");
	public static readonly CfStringKey LocationID = new CfStringKey("LocationID");
	public static readonly CfStringKey PrimaryUsagePage = new CfStringKey("PrimaryUsagePage");
	public static readonly CfStringKey PrimaryUsage = new CfStringKey("PrimaryUsage");
	public static readonly CfStringKey MaxInputReportSize = new CfStringKey("MaxInputReportSize");
	public static readonly CfStringKey MaxOutputReportSize = new CfStringKey("MaxOutputReportSize");

	// IOHIDReportType: 1 is kIOHIDReportTypeOutput.
	public enum ReportType
	{
		Output = 1
	}

	// IOHIDElementType: 513 is kIOHIDElementTypeCollection.
	public enum ElementType
	{
		Collection = 513
	}
}

/// <summary>
/// An axis that a HID driver reads from input reports. CurrentValue takes the raw field and
/// ScaledValue gives it on -65535..65535 over the logical range.
/// </summary>
internal sealed class HidAxisItem
{
	private readonly int bitSize;
	private readonly int logicalMin;
	private readonly int logicalMax;

	public uint CurrentValue;

	public HidAxisItem(int reportId, ushort usagePage, ushort usage, int dataIndex, int bitSize, int logicalMin, int logicalMax, int physicalMin, int physicalMax, int units, int unitsExp, int flags, bool isButtonUsage)
	{
		this.bitSize = bitSize;
		this.logicalMin = logicalMin;
		this.logicalMax = logicalMax;
	}

	public int ScaledValue
	{
		get
		{
			if (logicalMax <= logicalMin) return 0;
			long value = CurrentValue;
			// A field with a signed logical range holds a two's complement number of bitSize bits.
			if (logicalMin < 0 && bitSize > 0 && bitSize <= 32) value = (long)((ulong)value << (64 - bitSize)) >> (64 - bitSize);
			return (int)((value - logicalMin) * 131070 / (logicalMax - logicalMin) - 65535);
		}
	}
}

/// <summary>
/// A hat switch that a HID driver reads from input reports. Degrees gives the raw position in
/// hundredths of a degree, or -1 when the hat is centred (outside its logical range).
/// </summary>
internal sealed class HidHatItem
{
	private readonly int logicalMin;
	private readonly int logicalMax;

	public uint CurrentValue;

	public HidHatItem(int reportId, ushort usagePage, ushort usage, int dataIndex, int bitSize, int logicalMin, int logicalMax, int physicalMin, int physicalMax, int units, int unitsExp, int flags)
	{
		this.logicalMin = logicalMin;
		this.logicalMax = logicalMax;
	}

	public int Degrees
	{
		get
		{
			long value = CurrentValue;
			if (value < logicalMin || value > logicalMax) return -1;
			return (int)(36000 / (logicalMax - logicalMin + 1) * (value - logicalMin));
		}
	}
}

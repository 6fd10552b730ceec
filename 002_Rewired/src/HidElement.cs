/*
 * Wraps one HID element described by a property dictionary and builds a tree of such elements by
 * constructing a child for each entry in the "Elements" list. The constructor derives the usage
 * and caches the report size. For axis usages, or button usages wider than one bit, it then
 * replaces an unusable reported range with one derived from the bit size. Most accessors read the
 * dictionary directly and throw when a key is missing. MinValue and MaxValue switch to the
 * normalized fields once the range flags are set, and the description methods walk the tree
 * recursively.
 */
using System;
using System.Collections.Generic;
using Rewired.Utils;

internal sealed class HidElement {
    public const string ElementRefPtrKey = "ElementRefPtr";

    /// <summary>
    /// Holds the caller's dictionary instance itself, so the Properties getter hands back that same
    /// object.
    /// </summary>
    private Dictionary<string, object> _properties;
    private HidUsage _usage;
    private List<HidElement> _children;
    private IntPtr _elementRef;
    private readonly bool _hasFixedRange;
    private readonly bool _isPressureSensitive;
    private long _minValue;
    private long _maxValue;
    private bool _isSignedRange;
    /// <summary>
    /// Two to the power of the report size for sizes 1 to 31, used by AdjustSignedValue; it stays 0
    /// for any other size.
    /// </summary>
    private int _unsignedMax;
    private uint _reportSize;

    public string UsageName {
        get {
            return _usage.FullDescription;
        }
    }
    public uint Cookie {
        get {
            // Returns 0 when the key is absent; the unboxing cast throws if the stored value is
            // not a uint.
            if (!_properties.ContainsKey("ElementCookie"))
                return 0;
            return (uint)_properties["ElementCookie"];
        }
    }
    public HidUsage Usage {
        get {
            return _usage;
        }
    }
    public List<HidElement> Children {
        get {
            return _children;
        }
    }
    public string Name {
        get {
            // Like the other plain accessors, this throws KeyNotFoundException when the key is
            // missing.
            return (string)_properties["Name"];
        }
    }
    public bool HasNullState {
        get {
            return (bool)_properties["HasNullState"];
        }
    }
    public bool HasPreferredState {
        get {
            return (bool)_properties["HasNullState"];
        }
    }
    public bool IsArray {
        get {
            return (bool)_properties["IsArray"];
        }
    }
    public bool IsRelative {
        get {
            return (bool)_properties["IsRelative"];
        }
    }
    public bool IsWrapping {
        get {
            return (bool)_properties["IsWrapping"];
        }
    }
    public long MaxValue {
        get {
            // Until the constructor sets these flags, reads fall through to the dictionary, which
            // is what NormalizeRange relies on when it reads the reported range.
            if (_hasFixedRange || _isPressureSensitive)
                return _maxValue;
            return (long)_properties["Max"];
        }
    }
    public long MinValue {
        get {
            if (_hasFixedRange || _isPressureSensitive)
                return _minValue;
            return (long)_properties["Min"];
        }
    }
    public uint ReportSize {
        get {
            return (uint)_properties["ReportSize"];
        }
    }
    public IntPtr ElementRef {
        get {
            return _elementRef;
        }
    }
    public bool HasFixedRange {
        get {
            return _hasFixedRange;
        }
    }
    public bool IsPressureSensitive {
        get {
            return _isPressureSensitive;
        }
    }

    public HidElement(Dictionary<string, object> properties) {
        _properties = properties;
        // Both values are truncated to 16 bits when building the HidUsage below.
        uint usagePage = CollectionTools.GetDictionaryValueSafe<uint>(_properties, "UsagePage");
        uint usage = CollectionTools.GetDictionaryValueSafe<uint>(_properties, "Usage");
        _usage = new HidUsage((ushort)usagePage, (ushort)usage);
        if (properties.ContainsKey(ElementRefPtrKey)) {
            _elementRef = (IntPtr)properties[ElementRefPtrKey];
        }
        if (_properties.ContainsKey("Elements")) {
            var childArray = (List<object>)_properties["Elements"];
            // Each child constructor builds its own children in turn, so the whole subtree exists
            // when this constructor returns.
            _children = HidElement.BuildChildren(childArray);
        } else
            _children = new List<HidElement>();
        // This must be read before IsAxisOrButtonUsage, because CheckButtonUsage tests _reportSize.
        _reportSize = this.ReportSize;
        if (_reportSize > 0 && _reportSize < 32)
            _unsignedMax = 1 << (int)_reportSize;
        // Only axis usages and usages that pass CheckButtonUsage get their range normalized. A
        // pressure-sensitive button keeps the normalized range but is not flagged as fixed. The
        // flag is set after NormalizeRange, which reads the table's range.
        bool isPressureSensitive;
        if (IsAxisOrButtonUsage((ushort)usagePage, (ushort)usage, out isPressureSensitive)) {
            NormalizeRange();
            if (!isPressureSensitive) {
                _hasFixedRange = true;
            }
        }
        _isPressureSensitive = isPressureSensitive;
    }

    public static List<HidElement> BuildChildren(List<object> childArray) {
        List<HidElement> childElements = new List<HidElement>();
        int i = 0;
        while (i < childArray.Count) {
            // Each entry must be a property dictionary; any other type throws
            // InvalidCastException.
            var properties = (Dictionary<string, object>)childArray[i];
            childElements.Add(new HidElement(properties));
            ++i;
        }
        return childElements;
    }

    public Dictionary<string, object> Properties {
        get {
            return _properties;
        }
    }

    public string FilterName(string str) {
        // Returns the input unchanged.
        return str;
    }

    public int AdjustSignedValue(int value) {
        // Maps a negative reading into the unsigned range: with an 8-bit report, -1 becomes -1 +
        // 256 = 255. Only elements whose range was rebuilt by NormalizeRange have the flag set.
        if (_isSignedRange && value < 0)
            value = value + _unsignedMax;
        return value;
    }

    public string DescribeWithIndent(string label, string indent) {
        string result = label + ":\n" + indent + "DDHidElement:\n" + indent + "usagePage = " + Usage.UsagePage + "\n" + indent + "usage = " + Usage.UsageName + "\n" + indent + "cookie = " + Cookie + "\n" + indent + "name = " + Name + "\n" + indent + "hasNullState = " + HasNullState + "\n" + indent + "hasPreferredState = " + HasPreferredState + "\n" + indent + "isArray = " + IsArray + "\n" + indent + "isRelative = " + IsRelative + "\n" + indent + "isWrapping = " + IsWrapping + "\n" + indent + "maxValue = " + MaxValue + "\n" + indent + "minValue = " + MinValue + "\n" + indent + "elementRef = " + ElementRef + "\n" + indent + "bitSize = " + ReportSize + "\n" + indent + "unsignedMax = " + _unsignedMax + "\n";
        for (int i = 0; i < Children.Count; ++i) {
            // Each child's label starts with the current indent, and its lines get four more
            // spaces, so the nesting depth shows in the output.
            result = result + Children[i].DescribeWithIndent(indent + "Child element [" + i + "]", indent + "    ");
        }
        return result;
    }

    public override string ToString() {
        string result = "";
        result = result + "DDHidElement:\n" + "usagePage = " + Usage.UsagePage + "\n" + "usage = " + Usage.UsageName + "\n" + "cookie = " + Cookie + "\n" + "name = " + Name + "\n" + "hasNullState = " + HasNullState + "\n" + "hasPreferredState = " + HasPreferredState + "\n" + "isArray = " + IsArray + "\n" + "isRelative = " + IsRelative + "\n" + "isWrapping = " + IsWrapping + "\n" + "maxValue = " + MaxValue + "\n" + "minValue = " + MinValue + "\n" + "elementRef = " + ElementRef + "\n" + "bitSize = " + ReportSize + "\n" + "unsignedMax = " + _unsignedMax + "\n";
        foreach (var el in Children) {
            // Children are separated by a blank line but not indented, unlike in
            // DescribeWithIndent.
            result = result + "\n";
            result = result + el.ToString();
        }
        return result;
    }

    private bool IsAxisOrButtonUsage(ushort usagePage, ushort usage, out bool isPressureSensitive) {
        isPressureSensitive = false;
        // Axis usages pass whatever their report size, so NormalizeRange can see sizes of 0 or 1
        // and then falls back to 0..65535.
        if (HidUsageMapper.IsAxisUsage(usagePage, usage))
            return true;
        return CheckButtonUsage(usagePage, usage, out isPressureSensitive);
    }

    private bool CheckButtonUsage(ushort usagePage, ushort usage, out bool isPressureSensitive) {
        isPressureSensitive = false;
        // Single-bit elements, such as buttons, never count here, so they are never
        // normalized.
        if (_reportSize <= 1)
            return false;
        // Only button usages wider than one bit reach this point, and a true result also marks the
        // element as pressure sensitive.
        isPressureSensitive = HidUsageMapper.IsButtonUsage(Usage.UsagePage, Usage.UsageId);
        return isPressureSensitive;
    }

    private void NormalizeRange() {
        // The range counts as unusable when it is reversed or spans fewer than three values.
        // Example: Min 0 and Max 1 with a 10-bit report become 0..1023; with a 32-bit report they
        // become 0..65535.
        if (MinValue > MaxValue || MaxValue - MinValue < 2) {
            if (ReportSize > 1 && ReportSize < 32) {
                int unsignedRange = 1 << (int)ReportSize;
                _minValue = 0;
                _maxValue = unsignedRange - 1;
            } else {
                _minValue = 0;
                _maxValue = 65535;
            }
            _isSignedRange = true;
        } else {
            // A usable reported range is copied into the fields, so later reads through the flags
            // return the same numbers.
            _minValue = MinValue;
            _maxValue = MaxValue;
        }
    }

    public static int CompareByUsage(HidElement left, HidElement right) {
        uint LHSusagePage = left.Usage.UsagePage;
        uint LHSUsage = left.Usage.UsageId;
        uint RHSUsagePage = right.Usage.UsagePage;
        uint RHSUsage = right.Usage.UsageId;
        // Orders by usage page, then by usage id, returning -1, 0 or 1, so the method fits
        // Comparison<HidElement> for List.Sort.
        if (LHSusagePage < RHSUsagePage)
            return -1;
        if (LHSusagePage <= RHSUsagePage) {
            if (LHSUsage < RHSUsage)
                return -1;
            if (LHSUsage > RHSUsage)
                return 1;
            return 0;
        }
        return 1;
    }
}

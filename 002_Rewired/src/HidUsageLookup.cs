/*
 * Maps HID usage-page and usage ids to readable names. A shared instance is built on first access
 * from a fixed table that holds only the Generic Desktop page (0x0001). GetUsageName scans the
 * pages in order and uses the first one whose id matches. A known page with an unlisted usage
 * gives the usage in decimal. A page that is not in the table gives the usage in hex.
 */
using System.Collections.Generic;

internal sealed class HidUsageLookup
{
    private static HidUsageLookup instance;
    private UsagePage[] usagePages;
    /// <summary>
    /// The table is built on first access and reused afterwards, and the public constructor accepts
    /// other tables.
    /// </summary>
    public static HidUsageLookup Instance
    {
        get
        {
            if (instance == null)
                instance = new HidUsageLookup(CreateLookupTables());
            return instance;
        }
    }
    public HidUsageLookup(UsagePage[] lookupTables)
    {
        usagePages = lookupTables;
    }
    /// <summary>
    /// For example, (0x0001, 0x30) gives "X", (0x0001, 0x20) gives "32", and (0x0009, 0x1) gives
    /// "Unknown usage: 0x1".
    /// </summary>
    public string GetUsageName(uint usagePage, uint usage)
    {
        for (var i = 0; i < usagePages.Length; i++)
        {
            if (usagePages[i].UsagePageId != usagePage) continue;
            string name;
            if (usagePages[i].UsageNames.TryGetValue(usage, out name)) return usagePages[i].UsageNames[usage];
            // When the page is found but the usage is not, the search stops without checking later
            // pages that have the same id.
            return usage.ToString();
        }
        // The usage is printed in lowercase hex without padding, so 0x3A becomes "3a".
        return "Unknown usage: 0x" + usage.ToString("x");
    }
    private static UsagePage[] CreateLookupTables()
    {
        return new[]
        {
            new UsagePage
            {
                UsagePageId = 0x0001, PageName = "Generic Desktop",
                UsageNames = new Dictionary<uint,string>
                {
                    {0x00, "Undefined"},
                    {0x01, "Pointer"},
                    {0x02, "Mouse"},
                    {0x03, "Reserved"},
                    {0x04, "Joystick"},
                    {0x05, "Game Pad"},
                    {0x06, "Keyboard"},
                    {0x07, "Keypad"},
                    {0x08, "Multi-axis Controller"},
                    {0x30, "X"},
                    {0x31, "Y"},
                    {0x32, "Z"},
                    {0x33, "Rx"},
                    {0x34, "Ry"},
                    {0x35, "Rz"},
                    {0x36, "Slider"},
                    {0x37, "Dial"},
                    {0x38, "Wheel"},
                    {0x39, "Hat Switch"},
                    {0x3A, "Counted Buffer"},
                    {0x3B, "Byte Count"},
                    {0x3C, "Motion Wakeup"},
                    {0x40, "Vx"},
                    {0x41, "Vy"},
                    {0x42, "Vz"},
                    {0x43, "Vbrx"},
                    {0x44, "Vbry"},
                    {0x45, "Vbrz"},
                    {0x46, "Vno"},
                    {0x80, "System Control"},
                    {0x81, "System Power Down"},
                    {0x82, "System Sleep"},
                    {0x83, "System Wake Up"},
                    {0x84, "System Context Menu"},
                    {0x85, "System Main Menu"},
                    {0x86, "System App Menu"},
                    {0x87, "System Menu Help"},
                    {0x88, "System Menu Exit"},
                    {0x89, "System Menu Select"},
                    {0x8A, "System Menu Right"},
                    {0x8B, "System Menu Left"},
                    {0x8C, "System Menu Up"},
                    {0x8D, "System Menu Down"},
                    {0x90, "D-pad Up"},
                    {0x91, "D-pad Down"},
                    {0x92, "D-pad Right"},
                    {0x93, "D-pad Left"},
                }
            }
        };
    }
}
/// <summary>
/// Holds the names for one usage page, with UsageNames keyed by usage id.
/// </summary>
internal class UsagePage
{
    public uint UsagePageId;
    public string PageName;
    public Dictionary<uint, string> UsageNames;
}

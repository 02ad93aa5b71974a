/*
 * Holds four fixed color schemes, each mapping catalog category keys to hex colors, and converts
 * in both directions. GetPreset turns a preset key into its map, and IdentifyPreset turns a color
 * map back into a preset key by testing the presets in a fixed order, falling back to Custom.
 * PresetList supplies the keys with display names. PortalDefault repeats the catalog's DefaultHex
 * values, and HighContrastMap repeats HighContrastColor in TerminalColorConfiguration, so each
 * pair must change together or those colors will identify as Custom.
 */
using System.Collections.Generic;

namespace Portal.UI;

/// <summary>
/// Named color scheme presets. Each maps a "category key" (matching the
/// TerminalColorCategory.Key in the catalog) to a hex color string.
/// </summary>
public static class TerminalColorPresets
{
    /// <summary>
    /// Preset identifiers; GetPreset's switch matches them exactly and case-sensitively, so
    /// "portaldefault" yields null.
    /// </summary>
    public const string PortalDefaultKey   = "PortalDefault";
    public const string MajorMudClassicKey = "MajorMUDClassic";
    public const string ClassicAnsiKey     = "ClassicANSI";
    public const string HighContrastKey    = "HighContrast";
    /// <summary>
    /// Returned when no preset matches; it has no color map of its own.
    /// </summary>
    public const string CustomKey          = "Custom";

    /// <summary>
    /// A null, Custom or unrecognized key falls through to the discard arm and returns null, so
    /// callers must handle a missing map.
    /// </summary>
    public static IReadOnlyDictionary<string, string>? GetPreset(string key) => key switch
    {
        PortalDefaultKey   => PortalDefault,
        MajorMudClassicKey => MajorMudClassic,
        ClassicAnsiKey     => ClassicAnsi,
        HighContrastKey    => HighContrastMap,
        _                  => null,
    };

    /// <summary>
    /// Checks presets in this order and returns the first full match. Example: a map equal to
    /// PortalDefault except "whisper" = "#FFC000" fails the first check on "whisper" and the other
    /// three on "default", so it returns Custom.
    /// </summary>
    public static string IdentifyPreset(IReadOnlyDictionary<string, string> colors)
    {
        if (MatchesPreset(colors, PortalDefault))   return PortalDefaultKey;
        if (MatchesPreset(colors, MajorMudClassic)) return MajorMudClassicKey;
        if (MatchesPreset(colors, ClassicAnsi))     return ClassicAnsiKey;
        if (MatchesPreset(colors, HighContrastMap)) return HighContrastKey;
        return CustomKey;
    }

    /// <summary>
    /// A match needs every preset key present in actual with an equal hex string; keys found only
    /// in actual are ignored. Hex is compared case-insensitively but not parsed, so "#fff" or a
    /// padded "#FFFFFF " does not equal "#FFFFFF". Key lookup uses actual's own comparer.
    /// </summary>
    private static bool MatchesPreset(
        IReadOnlyDictionary<string, string> actual,
        IReadOnlyDictionary<string, string> preset)
    {
        foreach (var kvp in preset)
            if (!actual.TryGetValue(kvp.Key, out var actualHex) ||
                !string.Equals(actualHex, kvp.Value, System.StringComparison.OrdinalIgnoreCase))
                return false;
        return true;
    }

    /// <summary>
    /// Display order for a preset picker, with Custom last. A new preset needs an entry here, a
    /// GetPreset arm and an IdentifyPreset check.
    /// </summary>
    public static IReadOnlyList<(string Key, string Display)> PresetList { get; } = new[]
    {
        (PortalDefaultKey,   "THE PORTAL Default"),
        (MajorMudClassicKey, "MajorMUD Classic"),
        (ClassicAnsiKey,     "Classic ANSI"),
        (HighContrastKey,    "High Contrast"),
        (CustomKey,          "Custom"),
    };

    /// <summary>
    /// Each map lists the same 24 keys as TerminalColorCatalog.Categories; a key left out would not
    /// be set by the preset and would not be checked by IdentifyPreset. These maps use the default
    /// case-sensitive comparer.
    /// </summary>
    static readonly Dictionary<string, string> PortalDefault = new()
    {
        ["default"]               = "#DCE4ED",
        ["normalText"]            = "#DCE4ED",
        ["playerName"]            = "#8FB8E8",
        ["timestamp"]             = "#707070",
        ["promptInput"]           = "#4A90E2",
        ["roomTitle"]             = "#50D9EA",
        ["roomDescription"]       = "#C5CDD6",
        ["exitDirection"]         = "#F2B84B",
        ["hostileNpc"]            = "#EF7777",
        ["friendlyNpc"]           = "#78D58C",
        ["itemLoot"]              = "#E8C76D",
        ["equipmentInventory"]    = "#E8C76D",
        ["currency"]              = "#F3D27A",
        ["combatDamage"]          = "#F7A0A0",
        ["healing"]               = "#5AD65A",
        ["magicSpell"]            = "#B49CF4",
        ["expReward"]             = "#F3D27A",
        ["systemMessage"]         = "#8E9AAA",
        ["error"]                 = "#D9534F",
        ["broadcast"]             = "#50D9EA",
        ["privateCommunication"]  = "#4A90E2",
        ["party"]                 = "#5AD65A",
        ["tell"]                  = "#4A90E2",
        ["whisper"]               = "#F0AD4E",
    };

    static readonly Dictionary<string, string> MajorMudClassic = new()
    {
        ["default"]               = "#C0C0C0",
        ["normalText"]            = "#C0C0C0",
        ["playerName"]            = "#FFFFFF",
        ["timestamp"]             = "#808080",
        ["promptInput"]           = "#FFFF00",
        ["roomTitle"]             = "#00FFFF",
        ["roomDescription"]       = "#C0C0C0",
        ["exitDirection"]         = "#FFFF00",
        ["hostileNpc"]            = "#FF4444",
        ["friendlyNpc"]           = "#44FF44",
        ["itemLoot"]              = "#FFFF00",
        ["equipmentInventory"]    = "#FFFF00",
        ["currency"]              = "#FFFF80",
        ["combatDamage"]          = "#FF6666",
        ["healing"]               = "#44FF44",
        ["magicSpell"]            = "#FF88FF",
        ["expReward"]             = "#FFFF80",
        ["systemMessage"]         = "#808080",
        ["error"]                 = "#FF0000",
        ["broadcast"]             = "#00FFFF",
        ["privateCommunication"]  = "#8080FF",
        ["party"]                 = "#44FF44",
        ["tell"]                  = "#8080FF",
        ["whisper"]               = "#FFFF00",
    };

    /// <summary>
    /// Every channel in this scheme uses only the levels 00, 55, AA and FF.
    /// </summary>
    static readonly Dictionary<string, string> ClassicAnsi = new()
    {
        ["default"]               = "#AAAAAA",
        ["normalText"]            = "#AAAAAA",
        ["playerName"]            = "#FFFFFF",
        ["timestamp"]             = "#555555",
        ["promptInput"]           = "#FFFF55",
        ["roomTitle"]             = "#55FFFF",
        ["roomDescription"]       = "#AAAAAA",
        ["exitDirection"]         = "#FFFF55",
        ["hostileNpc"]            = "#FF5555",
        ["friendlyNpc"]           = "#55FF55",
        ["itemLoot"]              = "#FFFF55",
        ["equipmentInventory"]    = "#FFFF55",
        ["currency"]              = "#FFFF55",
        ["combatDamage"]          = "#FF5555",
        ["healing"]               = "#55FF55",
        ["magicSpell"]            = "#FF55FF",
        ["expReward"]             = "#FFFF55",
        ["systemMessage"]         = "#555555",
        ["error"]                 = "#FF0000",
        ["broadcast"]             = "#55FFFF",
        ["privateCommunication"]  = "#5555FF",
        ["party"]                 = "#55FF55",
        ["tell"]                  = "#5555FF",
        ["whisper"]               = "#FFFF55",
    };

    static readonly Dictionary<string, string> HighContrastMap = new()
    {
        ["default"]               = "#FFFFFF",
        ["normalText"]            = "#FFFFFF",
        ["playerName"]            = "#FFFFFF",
        ["timestamp"]             = "#C0C0C0",
        ["promptInput"]           = "#FFFFFF",
        ["roomTitle"]             = "#00FFFF",
        ["roomDescription"]       = "#FFFFFF",
        ["exitDirection"]         = "#FFB000",
        ["hostileNpc"]            = "#FF6060",
        ["friendlyNpc"]           = "#60FF60",
        ["itemLoot"]              = "#FFFF00",
        ["equipmentInventory"]    = "#FFFF00",
        ["currency"]              = "#FFFF80",
        ["combatDamage"]          = "#FF8080",
        ["healing"]               = "#60FF60",
        ["magicSpell"]            = "#D0A0FF",
        ["expReward"]             = "#FFFF80",
        ["systemMessage"]         = "#C0C0C0",
        ["error"]                 = "#FF4040",
        ["broadcast"]             = "#60FFFF",
        ["privateCommunication"]  = "#60C0FF",
        ["party"]                 = "#60FF60",
        ["tell"]                  = "#60C0FF",
        ["whisper"]               = "#FFC000",
    };
}

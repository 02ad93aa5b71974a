/*
 * Defines the fixed set of colorable terminal categories, each with a key, a settings label, a
 * default hex color and a section. From that list it builds a case-insensitive key-to-default
 * lookup, which DefaultFor and IsKnown read. Categories is the single source: DefaultsByKey is
 * filled from it once during static initialization, so adding an entry there is enough for both
 * lookups to see it. Palette and BackgroundPalette are separate swatch lists with no link to the
 * categories. The background list includes eight-digit hex values whose first pair is the alpha
 * channel.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Portal.UI;

/// <summary>
/// A colorable semantic category in Portal's terminal: a lookup key, the label shown
/// in settings, the shipped default color and the section it belongs to.
/// </summary>
public sealed record TerminalColorCategory(string Key, string Label, string DefaultHex, string Section);

/// <summary>
/// The master list of terminal color categories and their shipped defaults, plus the
/// foreground and background swatch lists offered to the user.
/// </summary>
public static class TerminalColorCatalog
{
    // Section keys used to group the categories.
    public const string SectionTerminal = "terminal";
    /// <summary>
    /// Five entries, broadcast through whisper, carry this section; the other nineteen use
    /// SectionTerminal.
    /// </summary>
    public const string SectionChat = "chat";

    /// <summary>The full color assignment, grouped by section, in menu order.</summary>
    public static IReadOnlyList<TerminalColorCategory> Categories { get; } = new[]
    {
        // Core Terminal Colors
        new TerminalColorCategory("default", "Default Terminal Text", "#DCE4ED", SectionTerminal),
        new TerminalColorCategory("normalText", "Normal Text", "#DCE4ED", SectionTerminal),
        new TerminalColorCategory("playerName", "Player / Sender Names", "#8FB8E8", SectionTerminal),
        new TerminalColorCategory("timestamp", "Timestamps", "#707070", SectionTerminal),
        new TerminalColorCategory("promptInput", "Command Prompt / Input", "#4A90E2", SectionTerminal),
        // MUD / Room Colors
        new TerminalColorCategory("roomTitle", "Room Names", "#50D9EA", SectionTerminal),
        new TerminalColorCategory("roomDescription", "Room Descriptions", "#C5CDD6", SectionTerminal),
        new TerminalColorCategory("exitDirection", "Exits & Directions", "#F2B84B", SectionTerminal),
        // Creature Colors
        new TerminalColorCategory("hostileNpc", "Hostile NPCs", "#EF7777", SectionTerminal),
        new TerminalColorCategory("friendlyNpc", "Friendly NPCs", "#78D58C", SectionTerminal),
        // Item / Inventory Colors
        new TerminalColorCategory("itemLoot", "Items & Loot", "#E8C76D", SectionTerminal),
        new TerminalColorCategory("equipmentInventory", "Equipment & Inventory", "#E8C76D", SectionTerminal),
        new TerminalColorCategory("currency", "Currency & Gold", "#F3D27A", SectionTerminal),
        // Combat / Magic Colors
        new TerminalColorCategory("combatDamage", "Combat Damage", "#F7A0A0", SectionTerminal),
        new TerminalColorCategory("healing", "Healing & Recovery", "#5AD65A", SectionTerminal),
        new TerminalColorCategory("magicSpell", "Spell Output", "#B49CF4", SectionTerminal),
        new TerminalColorCategory("expReward", "Experience & Rewards", "#F3D27A", SectionTerminal),
        // System Colors
        new TerminalColorCategory("systemMessage", "System Messages", "#8E9AAA", SectionTerminal),
        new TerminalColorCategory("error", "Errors & Warnings", "#D9534F", SectionTerminal),
        // Channel Colors (chat panel)
        new TerminalColorCategory("broadcast", "Public Broadcasts / Chat", "#50D9EA", SectionChat),
        new TerminalColorCategory("privateCommunication", "Private Communication", "#4A90E2", SectionChat),
        new TerminalColorCategory("party", "Party Messages", "#5AD65A", SectionChat),
        new TerminalColorCategory("tell", "Private Messages / Tells", "#4A90E2", SectionChat),
        new TerminalColorCategory("whisper", "Whispers", "#F0AD4E", SectionChat),
    };

    /// <summary>
    /// Static initializers run in textual order, so this field must stay below Categories; if it
    /// moved above it, BuildDefaults would enumerate a null list and the type initializer would
    /// throw.
    /// </summary>
    static readonly Dictionary<string, string> DefaultsByKey = BuildDefaults();

    /// <summary>
    /// Copies each category's key and DefaultHex into the map in list order. It assigns through the
    /// indexer rather than Add, so a duplicated key would not throw; the later entry's color would
    /// silently win.
    /// </summary>
    static Dictionary<string, string> BuildDefaults()
    {
        // OrdinalIgnoreCase makes "HostileNpc", "hostilenpc" and "hostileNpc" all resolve to the
        // same entry.
        var map = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        foreach (var category in Categories)
            map[category.Key] = category.DefaultHex;
        return map;
    }

    /// <summary>
    /// Returns the category's shipped hex, or "#DCE4ED" (the same value as the "default" category)
    /// when key is null or not in the catalog. For example, DefaultFor("COMBATDAMAGE") gives
    /// "#F7A0A0", while DefaultFor("combat") falls back to "#DCE4ED".
    /// </summary>
    public static string DefaultFor(string key)
        => key != null && DefaultsByKey.TryGetValue(key, out var hex) ? hex : "#DCE4ED";

    /// <summary>
    /// True only for non-null keys present in the catalog, matched without regard to case; the null
    /// check keeps a null key from reaching the dictionary, which would throw.
    /// </summary>
    public static bool IsKnown(string key) => key != null && DefaultsByKey.ContainsKey(key);

    /// <summary>Swatch list (foreground colors).</summary>
    public static IReadOnlyList<TerminalColorPaletteOption> Palette { get; } = new[]
    {
        new TerminalColorPaletteOption("#E0E0E0", "Default Gray"),
        new TerminalColorPaletteOption("#FFFFFF", "White"),
        new TerminalColorPaletteOption("#B0B0B0", "Silver"),
        new TerminalColorPaletteOption("#8E9AAA", "Slate"),
        new TerminalColorPaletteOption("#707070", "Dim Gray"),
        new TerminalColorPaletteOption("#C5CDD6", "Mist"),
        new TerminalColorPaletteOption("#50D9EA", "Cyan"),
        new TerminalColorPaletteOption("#6FD3E0", "Teal"),
        new TerminalColorPaletteOption("#4A90E2", "Blue"),
        new TerminalColorPaletteOption("#8FB8E8", "Steel Blue"),
        new TerminalColorPaletteOption("#5AD65A", "Green"),
        new TerminalColorPaletteOption("#78D58C", "Bright Green"),
        new TerminalColorPaletteOption("#9AE66E", "Lime"),
        new TerminalColorPaletteOption("#E8C76D", "Gold"),
        new TerminalColorPaletteOption("#F3D27A", "Pale Gold"),
        new TerminalColorPaletteOption("#F2B84B", "Orange"),
        new TerminalColorPaletteOption("#F0AD4E", "Amber"),
        new TerminalColorPaletteOption("#EF7777", "Bright Red"),
        new TerminalColorPaletteOption("#D9534F", "Red"),
        new TerminalColorPaletteOption("#F7A0A0", "Rose"),
        new TerminalColorPaletteOption("#B49CF4", "Violet"),
        new TerminalColorPaletteOption("#C08CF0", "Purple"),
    };

    /// <summary>
    /// Background colors (brush, not foreground), starting with the
    /// translucent black default.
    /// </summary>
    public static IReadOnlyList<TerminalColorPaletteOption> BackgroundPalette { get; } = new[]
    {
        new TerminalColorPaletteOption("#B3000000", "Translucent Black (default)"),
        new TerminalColorPaletteOption("#B30B1019", "Deep Navy (legacy)"),
        new TerminalColorPaletteOption("#000000", "Pure Black"),
        new TerminalColorPaletteOption("#0A0E17", "Near Black"),
        new TerminalColorPaletteOption("#101826", "Slate Night"),
        new TerminalColorPaletteOption("#121A2B", "Panel Blue"),
        new TerminalColorPaletteOption("#1B263B", "Midnight Blue"),
    };
}

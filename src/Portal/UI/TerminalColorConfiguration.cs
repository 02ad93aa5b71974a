using System.Collections.Generic;
using System.Windows.Media;
using Portal.State;

namespace Portal.UI;

/// <summary>
/// The single seam that resolves terminal colors. Maps every category (player
/// names, NPCs, combat, chat channels, …) to the current user's effective color —
/// their saved override, or the shipped default.
///
/// The table is rebuilt on <see cref="Reload"/>, so paint-time resolution is a
/// simple dictionary lookup.
/// </summary>
public static class TerminalColorConfiguration
{
    /// <summary>
    /// Guards only the swap of the four fields below; brushes are built outside the lock so readers
    /// never wait on settings access or parsing.
    /// </summary>
    static readonly object Gate = new();
    /// <summary>
    /// Seeded from whatever settings exist when the class is first used; nothing here refreshes it
    /// until Reload runs.
    /// </summary>
    static Dictionary<string, Brush> _byKey = BuildBrushes();
    static Brush _background = Freeze("#B3000000");
    static Brush _foreground = Freeze("#DCE4ED");
    static Brush _commandInput = Freeze("#4A90E2");

    /// <summary>The signed-in account, used to scope the color table. Empty when signed out.</summary>
    public static string AccountKey
    {
        get
        {
            try { return PortalSettings.Current.Username?.Trim() ?? string.Empty; }
            catch { return string.Empty; }
        }
    }

    /// <summary>
    /// Builds every brush first and publishes them together under the lock, so a reader never sees
    /// a new category table paired with an old background.
    /// </summary>
    public static void Reload()
    {
        var byKey = BuildBrushes();
        var settings = PortalSettings.Current;
        Brush background;
        Brush foreground;
        Brush commandInput;
        // BuildBrushes reads the same flag, so the category table and these three brushes agree on
        // high contrast for this reload.
        if (settings.HighContrastTerminal)
        {
            // High-contrast theme ALWAYS wins over the user's saved terminal
            // colors and background. Black background, white text — plus
            // every ANSI category brush swapped for a readability-focused
            // variant in BuildBrushes.
            background = Freeze("#000000");
            foreground = Freeze("#FFFFFF");
            commandInput = Freeze("#FFFFFF");
        }
        else
        {
            // A plain #RRGGBB background is given alpha B3, for example "#101826" becomes
            // "#B3101826"; unreadable input falls back to translucent black.
            background = Freeze(EnsureTranslucent(settings.TerminalBackground), "#B3000000");
            // The "default" category is the normal foreground.
            foreground = byKey.TryGetValue("default", out var defaultBrush) ? defaultBrush : Freeze("#DCE4ED");
            commandInput = Freeze(settings.CommandInputColor, "#4A90E2");
        }

        lock (Gate)
        {
            _byKey = byKey;
            _background = background;
            _foreground = foreground;
            _commandInput = commandInput;
        }
    }

    /// <summary>
    /// Never throws on missing settings: if Current fails it uses a fresh PortalSettings, so each
    /// category resolves to its own catalog default.
    /// </summary>
    static Dictionary<string, Brush> BuildBrushes()
    {
        var map = new Dictionary<string, Brush>(System.StringComparer.OrdinalIgnoreCase);
        PortalSettings settings;
        try { settings = PortalSettings.Current; }
        catch { settings = new PortalSettings(); }

        var accountKey = settings.Username?.Trim() ?? string.Empty;
        var isHighContrast = settings.HighContrastTerminal;

        foreach (var category in TerminalColorCatalog.Categories)
        {
            // High-contrast theme overrides every category color.
            var hex = isHighContrast
                ? HighContrastColor(category.Key)
                : settings.GetTerminalColor(accountKey, category.Key);
            // A saved value that does not parse falls back to this category's default, not to the
            // shared "#DCE4ED".
            map[category.Key] = Freeze(hex, category.DefaultHex);
        }
        return map;
    }

    /// <summary>
    /// A key not in the catalog returns the foreground brush. The foreground is read after the lock
    /// is released, so in a race it can come from a newer reload than the table.
    /// </summary>
    public static Brush ForCategory(string key)
    {
        lock (Gate)
        {
            if (_byKey.TryGetValue(key, out var brush))
                return brush;
        }
        return _foreground;
    }

    public static Brush Background
    {
        get { lock (Gate) return _background; }
    }

    public static Brush Foreground
    {
        get { lock (Gate) return _foreground; }
    }

    /// <summary>
    /// Brush for text the player is typing into the command input.
    /// </summary>
    public static Brush CommandInput
    {
        get { lock (Gate) return _commandInput; }
    }

    /// <summary>
    /// The <see cref="TerminalColor"/> → brush seam for segments.
    /// <see cref="TerminalColor.Default"/> returns null (caller keeps its base brush).
    /// </summary>
    public static Brush? SegmentBrush(TerminalColor color) => color switch
    {
        TerminalColor.Default => null,
        TerminalColor.RoomTitle => ForCategory("roomTitle"),
        TerminalColor.RoomDescription => ForCategory("roomDescription"),
        TerminalColor.HostileNpc => ForCategory("hostileNpc"),
        TerminalColor.FriendlyNpc => ForCategory("friendlyNpc"),
        TerminalColor.ItemLoot => ForCategory("itemLoot"),
        TerminalColor.ExitDirection => ForCategory("exitDirection"),
        TerminalColor.MagicSpell => ForCategory("magicSpell"),
        TerminalColor.CombatDamage => ForCategory("combatDamage"),
        TerminalColor.ExpReward => ForCategory("expReward"),
        TerminalColor.SystemMessage => ForCategory("systemMessage"),
        TerminalColor.PlayerName => ForCategory("playerName"),
        TerminalColor.Timestamp => ForCategory("timestamp"),
        TerminalColor.Healing => ForCategory("healing"),
        TerminalColor.EquipmentInventory => ForCategory("equipmentInventory"),
        TerminalColor.Currency => ForCategory("currency"),
        TerminalColor.Broadcast => ForCategory("broadcast"),
        TerminalColor.PrivateCommunication => ForCategory("privateCommunication"),
        TerminalColor.NormalText => ForCategory("normalText"),
        TerminalColor.PromptInput => ForCategory("promptInput"),
        TerminalColor.Error => ForCategory("error"),
        _ => null,
    };

    /// <summary>
    /// Brush for a server text line: error tint takes precedence; otherwise
    /// the receiving channel color; any other channel uses the default foreground.
    /// </summary>
    public static Brush LineBrush(ChatChannel channel, bool isError)
    {
        // Error wins over channel, so an error on a party line is drawn in the error color.
        if (isError) return ForCategory("error");
        return channel switch
        {
            ChatChannel.Party => ForCategory("party"),
            ChatChannel.Tell => ForCategory("tell"),
            ChatChannel.Whisper => ForCategory("whisper"),
            ChatChannel.Room => ForCategory("roomTitle"),
            ChatChannel.NpcSpeech => ForCategory("roomDescription"),
            ChatChannel.System => ForCategory("systemMessage"),
            ChatChannel.Broadcast => ForCategory("broadcast"),
            _ => Foreground,
        };
    }

    /// <summary>
    /// Must list the same keys as HighContrastMap in TerminalColorPresets, or picking the High
    /// Contrast preset would not match this forced scheme.
    /// </summary>
    static string HighContrastColor(string key) => key switch
    {
        // High-readability scheme: every category maps to a hue chosen for
        // visibility against a pure-black background.
        "default"               => "#FFFFFF",
        "normalText"            => "#FFFFFF",
        "playerName"            => "#FFFFFF",
        "timestamp"             => "#C0C0C0",
        "promptInput"           => "#FFFFFF",
        "roomTitle"             => "#00FFFF",
        "roomDescription"       => "#FFFFFF",
        "hostileNpc"            => "#FF6060",
        "friendlyNpc"           => "#60FF60",
        "itemLoot"              => "#FFFF00",
        "equipmentInventory"    => "#FFFF00",
        "currency"              => "#FFFF80",
        "exitDirection"         => "#FFB000",
        "magicSpell"            => "#D0A0FF",
        "combatDamage"          => "#FF8080",
        "healing"               => "#60FF60",
        "expReward"             => "#FFFF80",
        "systemMessage"         => "#C0C0C0",
        "error"                 => "#FF4040",
        "broadcast"             => "#60FFFF",
        "privateCommunication"  => "#60C0FF",
        "party"                 => "#60FF60",
        "tell"                  => "#60C0FF",
        "whisper"               => "#FFC000",
        _ => "#FFFFFF",
    };

    /// <summary>
    /// Accepts only "#" followed by 6 or 8 characters; named colors and short forms like "#FFF"
    /// become translucent black.
    /// </summary>
    static string EnsureTranslucent(string hex)
    {
        if (string.IsNullOrWhiteSpace(hex)) return "#B3000000";
        var trimmed = hex.Trim();
        if (trimmed.Length == 7 && trimmed[0] == '#') return "#B3" + trimmed.Substring(1); // #RRGGBB → #B3RRGGBB
        if (trimmed.Length == 9 && trimmed[0] == '#') return trimmed;                      // #AARRGGBB
        return "#B3000000";
    }

    static Brush Freeze(string hex) => Freeze(hex, "#DCE4ED");

    /// <summary>
    /// Tries the given value, then the fallback, then white, so callers always get a frozen brush.
    /// Frozen brushes can be shared across threads.
    /// </summary>
    static Brush Freeze(string hex, string fallbackHex)
    {
        if (!TryParseColor(hex, out var color) && !TryParseColor(fallbackHex, out color))
            color = Colors.White;
        var brush = new SolidColorBrush(color);
        brush.Freeze();
        return brush;
    }

    /// <summary>
    /// ColorConverter may throw on malformed text; that is treated as a parse failure.
    /// </summary>
    static bool TryParseColor(string? hex, out Color color)
    {
        color = Colors.White;
        if (string.IsNullOrWhiteSpace(hex)) return false;
        try
        {
            if (ColorConverter.ConvertFromString(hex) is Color c) { color = c; return true; }
        }
        catch { /* use fallback at call site */ }
        return false;
    }
}

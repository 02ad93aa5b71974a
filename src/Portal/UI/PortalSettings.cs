/*
 * Holds the user's Portal options as one mutable object that is read from and written to a JSON
 * file in the per-user local application data folder. Current loads a single shared instance on
 * first access; callers change its properties and then call Save to write the whole object back.
 * Load repairs data on the way in: it replaces nulls with empty collections, clamps numeric ranges
 * and fills blank strings with defaults, while Save writes values as they are. Both paths take the
 * same static lock and swallow I/O and JSON errors, so a missing or corrupt file yields defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Portal.UI;

/// <summary>
/// Persisted Portal options (%LocalAppData%\Portal\settings.json).
/// </summary>
public sealed class PortalSettings
{
    /// <summary>
    /// Shared by Current and Save, so the first load and every save run one at a time across
    /// threads and instances.
    /// </summary>
    private static readonly object Gate = new();
    /// <summary>
    /// Case-insensitive names let a file key such as "username" still fill Username.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
        // Loading fills the initializers' dictionaries, so their keys keep ignoring case.
        PreferredObjectCreationHandling = System.Text.Json.Serialization.JsonObjectCreationHandling.Populate
    };

    private const string FolderName = "Portal";
    private const string FileName = "settings.json";

    /// <summary>
    /// Null until Current is first read; after that every read of Current returns this same
    /// instance.
    /// </summary>
    private static PortalSettings? _current;
    public int Version { get; set; } = 1;
    public string Username { get; set; } = string.Empty;
    public string ChatColorSystem { get; set; } = "#E0E0E0";
    public string ChatColorCommand { get; set; } = "#B0B0B0";
    public string ChatColorParty { get; set; } = "#5AD65A";
    public string ChatColorTell { get; set; } = "#4A90E2";
    public string ChatColorWhisper { get; set; } = "#F0AD4E";
    public List<string> SocialFriends { get; set; } = new();
    public List<string> SocialIgnored { get; set; } = new();
    public string SocialStatusMessage { get; set; } = string.Empty;
    /// <summary>
    /// Keyed by character name; the comparer makes "Aria" and "ARIA" the same entry.
    /// </summary>
    public Dictionary<string, List<string>> CombatQuickBarByCharacter { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, List<string>> MemorizedSpellsByCharacter { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    public bool FirstRunCompleted { get; set; }
    public bool FirstRunDismissed { get; set; }
    public int FirstRunCategoriesCovered { get; set; }
    public bool UseLocalDevelopmentServer { get; set; }

    public static PortalSettings Current
    {
        get
        {
            lock (Gate)
            {
                // Because ??= runs inside the lock, Load runs at most once even when several
                // threads read Current together, and it cannot throw.
                return _current ??= Load();
            }
        }
    }

    /// <summary>
    /// Recomputed on every access; Save and Load both read it, so they target the same file.
    /// </summary>
    public static string FilePath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), FolderName, FileName);

    public double? WindowLeft { get; set; }
    public double? WindowTop { get; set; }
    public double WindowWidth { get; set; }
    public double WindowHeight { get; set; }
    public bool WindowMaximized { get; set; }

    public string? SessionToken { get; set; }
    /// <remarks>
    ///  <para><b>Connection</b></para>
    /// </remarks>
    public bool AutoReconnect { get; set; } = true;

    public bool ShowConnectionNotifications { get; set; } = true;

    public bool RememberLastCharacter { get; set; } = true;

    public bool RestoreSavedPreferences { get; set; } = true;

    public bool ConfirmBeforeExit { get; set; }

    /// <remarks>
    ///  <para><b>Application state</b></para>
    /// </remarks>
    public bool RememberLastPage { get; set; } = true;

    public string LastSelectedPage { get; set; } = "Gameplay";

    /// <summary>
    /// Load clamps this to 5–120, so a stored 3 becomes 5 and 500 becomes 120; setters apply no
    /// range.
    /// </summary>
    public int ConnectionTimeoutSeconds { get; set; } = 30;

    /// <remarks>
    ///  <para><b>Terminal</b></para>
    /// </remarks>
    public string TerminalFontFamily { get; set; } = "Consolas";

    public double TerminalFontSize { get; set; } = 12;

    public bool TerminalBoldText { get; set; }

    public bool TerminalWrapText { get; set; } = true;

    public bool AutoScrollTerminal { get; set; } = true;

    public bool PauseAutoScrollOnReview { get; set; } = true;

    public bool ShowTimestamps { get; set; } = true;

    public string TimestampFormat { get; set; } = "HH:mm:ss";

    public bool ShowSenderNames { get; set; } = true;

    public int TerminalScrollbackLimit { get; set; } = 200;

    /// <summary>
    /// Eight hex digits with a leading alpha byte; Load widens a stored six-digit value to this
    /// form.
    /// </summary>
    public string TerminalBackground { get; set; } = "#B3000000";

    public double TerminalLineSpacing { get; set; }

    public string CommandInputColor { get; set; } = "#4A90E2";

    public bool HighContrastTerminal { get; set; }

    public bool PreserveCommandHistory { get; set; } = true;

    public int TerminalFontScalePercent { get; set; } = 100;

    /// <remarks>
    ///  <para><b>Accessibility</b></para>
    /// </remarks>
    public bool TooltipsEnabled { get; set; } = true;

    public bool KeyboardNavigationEnabled { get; set; } = true;

    public bool ReduceVisualEffects { get; set; }

    public int UiScalePercent { get; set; } = 100;

    /// <remarks>
    ///  <para><b>Notifications</b></para>
    /// </remarks>
    public bool NotifyConnection { get; set; } = true;

    public bool NotifyDisconnection { get; set; } = true;

    public bool NotifyPrivateMessages { get; set; } = true;

    public bool NotifyParty { get; set; } = true;

    public bool NotifySystemMessages { get; set; } = true;

    /// <summary>
    /// Per-account category color overrides (hex, e.g. <c>#C0C0C0</c>). Account key is username (OrdinalIgnoreCase).
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> TerminalColorsByAccount { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Trims the account name and maps a null or blank name to the empty-string key, so all
    /// nameless accounts share one colour set; " Aria " finds overrides saved under "aria". A
    /// missing account, a missing category or a blank stored value falls back to the catalog
    /// default for that category.
    /// </summary>
    public string GetTerminalColor(string account, string category)
    {
        var accountKey = string.IsNullOrWhiteSpace(account) ? string.Empty : account.Trim();
        if (TerminalColorsByAccount.TryGetValue(accountKey, out var colors)
            && colors.TryGetValue(category, out var value)
            && !string.IsNullOrWhiteSpace(value))
        {
            return value;
        }

        return TerminalColorCatalog.DefaultFor(category);
    }

    /// <summary>
    /// Uses the same key rules as GetTerminalColor, so a value set here is found there. A new
    /// per-account map ignores category case, and an existing entry is overwritten. The hex string
    /// is stored unchecked; a blank one makes GetTerminalColor return the default.
    /// </summary>
    public void SetTerminalColor(string account, string category, string hex)
    {
        var accountKey = string.IsNullOrWhiteSpace(account) ? string.Empty : account.Trim();
        if (!TerminalColorsByAccount.TryGetValue(accountKey, out var colors))
        {
            colors = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            TerminalColorsByAccount[accountKey] = colors;
        }

        colors[category] = hex;
    }

    public Dictionary<string, string> LastCharacterByAccount { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);

    public Dictionary<string, List<string>> CommandHistoryByAccount { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Serializes the whole object, including every per-account map, under the same lock as the
    /// first load. Any exception, from creating the directory to the final move, is swallowed, so
    /// callers get no signal when nothing was written.
    /// </summary>
    public void Save()
    {
        lock (Gate)
        {
            try
            {
                var path = FilePath;
                var dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // Writing a side file and then moving it over settings.json means a failed write
                // leaves the previous file in place instead of a half-written one.
                var tempPath = path + ".tmp";
                File.WriteAllText(tempPath, JsonSerializer.Serialize(this, JsonOptions));
                File.Move(tempPath, path, overwrite: true);
            }
            catch
            {
                // Ignore persistence failures.
            }
        }
    }

    /// <summary>
    /// Called only from Current, inside Gate. A missing file, a file holding JSON null, or any read
    /// or parse error gives a fresh default instance.
    /// </summary>
    private static PortalSettings Load()
    {
        try
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new PortalSettings();
            }

            var settings = JsonSerializer.Deserialize<PortalSettings>(File.ReadAllText(path), JsonOptions);
            if (settings is null)
            {
                return new PortalSettings();
            }

            // Explicit nulls in the file override the initializers, so each reference property is
            // restored here; the replacement maps keep the case-insensitive comparer.
            settings.Username ??= string.Empty;
            settings.SocialFriends ??= new List<string>();
            settings.SocialIgnored ??= new List<string>();
            settings.SocialStatusMessage ??= string.Empty;
            settings.CombatQuickBarByCharacter ??= new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            settings.MemorizedSpellsByCharacter ??= new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            settings.TerminalColorsByAccount ??= new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            settings.LastCharacterByAccount ??= new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            settings.CommandHistoryByAccount ??= new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            // Out-of-range values move to the nearest bound: a TerminalFontSize of 4 becomes 8,
            // and a UiScalePercent of 150 becomes 130.
            settings.ConnectionTimeoutSeconds = Math.Clamp(settings.ConnectionTimeoutSeconds, 5, 120);
            settings.TerminalFontSize = Math.Clamp(settings.TerminalFontSize, 8, 32);
            settings.TerminalFontScalePercent = Math.Clamp(settings.TerminalFontScalePercent, 75, 200);
            settings.UiScalePercent = Math.Clamp(settings.UiScalePercent, 85, 130);
            settings.TerminalScrollbackLimit = Math.Clamp(settings.TerminalScrollbackLimit, 50, 2000);
            settings.TerminalLineSpacing = Math.Clamp(settings.TerminalLineSpacing, 0, 24);
            if (string.IsNullOrWhiteSpace(settings.TerminalFontFamily))
            {
                settings.TerminalFontFamily = "Consolas";
            }
            if (!string.IsNullOrWhiteSpace(settings.TerminalBackground))
            {
                // Expand a stored 6-digit RGB value (#RRGGBB) to ARGB with the
                // default alpha byte.
                var bg = settings.TerminalBackground.Trim();
                // Only a # followed by exactly six characters is widened: "#112233" becomes
                // "#B3112233", while "#80112233" and "112233" stay as stored; the digits
                // themselves are not checked.
                if (bg.Length == 7 && bg[0] == '#')
                {
                    settings.TerminalBackground = "#B3" + bg.Substring(1);
                }
            }
            if (string.IsNullOrWhiteSpace(settings.TimestampFormat))
            {
                settings.TimestampFormat = "HH:mm:ss";
            }
            if (string.IsNullOrWhiteSpace(settings.LastSelectedPage))
            {
                settings.LastSelectedPage = "Gameplay";
            }
            return settings;
        }
        catch
        {
            return new PortalSettings();
        }
    }
}

/*
 * Holds an editable draft of the terminal, connection, accessibility and notification settings
 * plus per-account category colors for the settings window, and renders a colored terminal preview
 * from that draft. The constructor builds the color rows from the catalog and copies
 * PortalSettings.Current into the backing fields through the property setters. Each setter goes
 * through Set, and each row edit calls back into OnColorChanged; both mark the draft dirty and
 * rebuild the preview. Save clamps and normalizes the draft, writes it to PortalSettings.Current,
 * persists it, reloads the color configuration, reloads the draft and raises SettingsApplied. The
 * shared _loading flag keeps bulk reloads from counting as user edits, so Cancel and the
 * constructor leave HasUnsavedChanges false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Portal.Services;

namespace Portal.UI
{
    /// <summary>
    /// Backing model for the settings window. Holds an editable working copy of
    /// <see cref="PortalSettings"/>; values are only persisted when <see cref="Save"/>
    /// is called, so Cancel can discard.
    /// </summary>
    public sealed class SettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// While true, Set and OnColorChanged skip marking the draft dirty, so bulk copies from
        /// saved or default settings are not counted as edits; LoadFromSettings and RestoreDefaults
        /// raise it around their assignments.
        /// </summary>
        private bool _loading;

        // Connection & Startup
        private bool _autoReconnect;
        private bool _showConnectionNotifications;
        private bool _rememberLastCharacter;
        private bool _restoreSavedPreferences;
        private bool _rememberLastPage;
        private bool _confirmBeforeExit;

        // Terminal Behaviour
        private bool _autoScrollTerminal;
        private bool _pauseAutoScrollOnReview;
        private bool _preserveCommandHistory;
        /// <summary>
        /// Kept unclamped while editing; Save limits it to 5–120 seconds before persisting.
        /// </summary>
        private int _connectionTimeoutSeconds;

        // Terminal Appearance
        private string _terminalFontFamily = string.Empty;
        /// <summary>
        /// Multiplied by _terminalFontScalePercent for the preview size; both stay zero until
        /// LoadFromSettings runs, and PreviewFontSize then clamps the product up to 6.
        /// </summary>
        private double _terminalFontSize;
        private bool _terminalBoldText;
        private double _terminalLineSpacing;
        private bool _terminalWrapText;
        private bool _showTimestamps;
        private string _timestampFormat = string.Empty;
        private bool _showSenderNames;
        private int _terminalScrollbackLimit;
        private string _terminalBackground = string.Empty;
        private string _commandInputColor = string.Empty;

        // Accessibility
        private int _terminalFontScalePercent;
        private bool _highContrastTerminal;
        private bool _reduceVisualEffects;
        private bool _tooltipsEnabled;
        private bool _keyboardNavigationEnabled;
        private int _uiScalePercent;

        // In-App Notifications
        private bool _notifyConnection;
        private bool _notifyDisconnection;
        private bool _notifyPrivateMessages;
        private bool _notifyParty;
        private bool _notifySystemMessages;

        /// <summary>
        /// Key/display-name pairs taken from TerminalColorPresets; the keys are what ApplyPreset
        /// and SelectedPreset take.
        /// </summary>
        public IReadOnlyList<(string Key, string DisplayName)> Presets { get; } = TerminalColorPresets.PresetList;

        /// <summary>
        /// Starts at the default preset key, but LoadFromSettings replaces it straight away with
        /// whatever IdentifyPreset reports for the saved colors.
        /// </summary>
        private string _selectedPreset = TerminalColorPresets.PortalDefaultKey;

        /// <summary>
        /// Rebuilt in place by RebuildPreview (cleared and refilled), so a bound list control keeps
        /// the same collection instance and sees Reset and Add notifications.
        /// </summary>
        public ObservableCollection<SettingsPreviewLine> PreviewLines { get; } = new();

        /// <summary>
        /// Choice lists for the combo boxes; Save clamps to its own ranges instead of checking
        /// membership, so a value outside these lists is still kept if it falls inside the clamp
        /// range.
        /// </summary>
        public IReadOnlyList<double> FontSizeOptions { get; } = new[] { 9d, 10d, 11d, 12d, 13d, 14d, 16d, 18d, 20d };
        public IReadOnlyList<int> FontScaleOptions { get; } = new[] { 75, 90, 100, 110, 125, 150, 175, 200 };
        public IReadOnlyList<int> UiScaleOptions { get; } = new[] { 85, 90, 100, 110, 120, 130 };
        public IReadOnlyList<int> ScrollbackOptions { get; } = new[] { 50, 100, 200, 500, 1000, 2000 };
        public IReadOnlyList<int> TimeoutOptions { get; } = new[] { 10, 15, 20, 30, 45, 60, 90, 120 };
        /// <summary>
        /// First value is a .NET custom date/time format string, second is the label shown to the
        /// user; Save falls back to "HH:mm:ss" when the draft format is blank.
        /// </summary>
        public IReadOnlyList<TimestampFormatOption> TimestampFormatOptions { get; } = new[]
        {
            new TimestampFormatOption("HH:mm:ss", "24-Hour (HH:MM:SS)"),
            new TimestampFormatOption("HH:mm",    "24-Hour (HH:MM)"),
            new TimestampFormatOption("h:mm:ss tt", "12-Hour (H:MM:SS AM/PM)"),
            new TimestampFormatOption("h:mm tt",    "12-Hour (H:MM AM/PM)")
        };

        /// <summary>
        /// The color rows must exist before LoadFromSettings, because it loads saved hex values
        /// into them and rebuilds the preview from them.
        /// </summary>
        public SettingsViewModel()
        {
            // Catalog categories are split by section into two collections; each row gets
            // OnColorChanged as its callback, so editing any row marks the draft dirty and
            // refreshes the preview.
            TerminalColorRows = new ObservableCollection<TerminalColorRowViewModel>(
                TerminalColorCatalog.Categories.Where(c => c.Section == TerminalColorCatalog.SectionTerminal)
                    .Select(c => new TerminalColorRowViewModel(c, OnColorChanged)));

            ChatColorRows = new ObservableCollection<TerminalColorRowViewModel>(
                TerminalColorCatalog.Categories.Where(c => c.Section == TerminalColorCatalog.SectionChat)
                    .Select(c => new TerminalColorRowViewModel(c, OnColorChanged)));

            // _loading is set inside, so the freshly built view model starts with
            // HasUnsavedChanges false.
            LoadFromSettings();
        }

        /// <summary>Raised after settings have been saved and applied.</summary>
        public event EventHandler? SettingsApplied;

        /// <summary>
        /// Raised with a single property name per change, including the computed Preview* names
        /// from RaisePreviewProperties and HasUnsavedChanges.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The account key for the per-account color overrides.
        /// Wraps <see cref="PortalSettings.Current"/> so the windows layer
        /// doesn't need to reference Portal.Services directly.
        /// </summary>
        public string AccountKey => PortalSettings.Current.Username?.Trim() ?? string.Empty;

        /// <summary>True when there are changes not yet saved.</summary>
        public bool HasUnsavedChanges { get; private set; }

        /// <summary>
        /// Both collections are fixed after construction; AllColorRows concatenates them, terminal
        /// rows first.
        /// </summary>
        public ObservableCollection<TerminalColorRowViewModel> TerminalColorRows { get; }
        public ObservableCollection<TerminalColorRowViewModel> ChatColorRows { get; }

        /// <summary>Palette offered as the Normal-color presets.</summary>
        public IReadOnlyList<TerminalColorPaletteOption> Palette => TerminalColorCatalog.Palette;

        /// <summary>Palette offered as background-color presets.</summary>
        public IReadOnlyList<TerminalColorPaletteOption> BackgroundPalette => TerminalColorCatalog.BackgroundPalette;

        /// <summary>The preset key currently applied.</summary>
        public string SelectedPreset
        {
            // Direct assignment in the setter only notifies when the key actually changes by
            // ordinal comparison; it does not recolor the rows, which is ApplyPreset's job.
            get => _selectedPreset;
            set
            {
                if (!string.Equals(_selectedPreset, value, StringComparison.Ordinal))
                {
                    _selectedPreset = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>Applies a preset by overwriting all category colors with the preset values.</summary>
        public void ApplyPreset(string key)
        {
            // An unknown key returns null and the call does nothing: no colors change and no
            // notification is raised.
            var preset = TerminalColorPresets.GetPreset(key);
            if (preset is null) return;

            // Rows whose key the preset does not contain keep their current draft color rather
            // than being reset.
            foreach (var row in AllColorRows())
            {
                if (preset.TryGetValue(row.Key, out string? hex))
                    row.LoadHex(hex);
            }

            // The field is written directly so the notification is raised even when the key is
            // unchanged, which lets bindings re-read it after re-applying the same preset.
            _selectedPreset = key;
            OnPropertyChanged(nameof(SelectedPreset));
            // Marks the draft dirty and rebuilds the preview; it also re-identifies the preset
            // from the resulting colors and replaces the selection if IdentifyPreset returns a
            // different key, for example when rows outside the preset hold colors that make the
            // snapshot match something else.
            OnColorChanged();
        }

        /// <summary>Applies the default color scheme.</summary>
        public void ApplyDefaultPreset() => ApplyPreset(TerminalColorPresets.PortalDefaultKey);

        /// <summary>Reloads the saved per-account colors into this view model.</summary>
        public void RestoreSavedPreset()
        {
            // Only the color rows are reloaded here; the other draft settings and
            // HasUnsavedChanges are left as they are.
            var settings = PortalSettings.Current;
            string acct = AccountKey;
            foreach (var row in AllColorRows())
                row.LoadHex(settings.GetTerminalColor(acct, row.Key));

            // The setter notifies only on a real change, so the following explicit notification
            // makes bindings refresh even when the identified key equals the current one.
            SelectedPreset = TerminalColorPresets.IdentifyPreset(CurrentColorSnapshot());
            OnPropertyChanged(nameof(SelectedPreset));
            // Rebuilt explicitly because row loading alone does not rebuild the preview or raise
            // the Preview* properties here.
            RebuildPreview();
            RaisePreviewProperties();
        }

        /// <summary>
        /// Produces the key-to-hex map IdentifyPreset compares against presets; keys are
        /// case-insensitive, so if two rows share a key, the later row, with chat rows after
        /// terminal rows, wins.
        /// </summary>
        private Dictionary<string, string> CurrentColorSnapshot()
        {
            var colors = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var row in AllColorRows())
                colors[row.Key] = row.SelectedHex;
            return colors;
        }

        // --- Live terminal preview ---------------------------------------

        public Brush PreviewBackground => ColorBrush(_terminalBackground, "#B3000000");
        /// <summary>
        /// Foreground comes from the draft color of the "default" category, falling back to a fixed
        /// light grey when that hex cannot be parsed.
        /// </summary>
        public Brush PreviewForeground => ColorBrush(DraftColor("default"), "#DCE4ED");
        /// <summary>
        /// A blank family previews as Consolas, which matches what Save stores for a blank entry.
        /// </summary>
        public string PreviewFontFamily => string.IsNullOrWhiteSpace(_terminalFontFamily) ? "Consolas" : _terminalFontFamily;
        /// <summary>
        /// Example: size 12 at scale 125 gives 12 * 125 / 100 = 15; size 20 at scale 200 gives 40,
        /// the top of the 6–40 clamp.
        /// </summary>
        public double PreviewFontSize => Math.Clamp(_terminalFontSize * _terminalFontScalePercent / 100.0, 6d, 40d);
        public FontWeight PreviewFontWeight => _terminalBoldText ? FontWeights.Bold : FontWeights.Normal;
        public TextWrapping PreviewWrap => _terminalWrapText ? TextWrapping.Wrap : TextWrapping.NoWrap;
        /// <summary>
        /// Parsed from the draft hex on every read; an unparseable value shows the fallback blue
        /// instead of failing.
        /// </summary>
        public Brush PreviewCommandInput => ColorBrush(_commandInputColor, "#4A90E2");

        /// <summary>
        /// Monospace font families that are both installed on this system and renderable by
        /// WPF. Computed once on first access and cached.
        /// </summary>
        private static readonly Lazy<IReadOnlyList<string>> MonospaceFonts = new(BuildFontList);

        /// <summary>
        /// Static and lazy, so every instance shares one list that is built on first access and
        /// never rebuilt while the process runs; a saved family changed later is not added.
        /// </summary>
        public IReadOnlyList<string> FontFamilies => MonospaceFonts.Value;

        /// <summary>
        /// Returns the known monospace candidates that WPF reports as system font families, in the
        /// order given below, then forces Consolas in and appends the saved family.
        /// </summary>
        private static IReadOnlyList<string> BuildFontList()
        {
            // Known monospace fonts, in preferred order.
            string[] known = new[]
            {
                "Consolas", "Cascadia Mono", "Cascadia Code", "Courier New",
                "Lucida Console", "Lucida Sans Typewriter", "Andale Mono",
                "DejaVu Sans Mono", "Courier"
            };

            // A List keeps the preferred order; Contains on it is case-sensitive, unlike the
            // renderable set.
            var installed = new System.Collections.Generic.List<string>();

            // Enumerating system fonts can throw; any exception is swallowed and leaves installed
            // empty, so the list falls back to Consolas plus the saved family.
            try
            {
                // Font sources are matched case-insensitively, so "consolas" in the system list
                // still admits "Consolas" from the known list.
                var renderable = new System.Collections.Generic.HashSet<string>(
                    System.Windows.Media.Fonts.SystemFontFamilies.Select(f => f.Source),
                    StringComparer.OrdinalIgnoreCase);

                // The candidate list has no duplicates, but the Contains check keeps the output
                // free of repeats regardless.
                foreach (string candidate in known)
                {
                    if (renderable.Contains(candidate) && !installed.Contains(candidate))
                        installed.Add(candidate);
                }
            }
            catch
            {
            }

            // Consolas is always first when it was not found, because it is the family the preview
            // and Save use for a blank entry.
            if (!installed.Contains("Consolas"))
                installed.Insert(0, "Consolas");

            // Preserve a non-default saved family so it isn't dropped from the list.
            try
            {
                // Captured once at first build; an exception reading settings just skips this
                // step.
                string current = PortalSettings.Current.TerminalFontFamily;
                // The check is case-sensitive, so a saved "consolas" would be appended beside
                // "Consolas" rather than treated as present.
                if (!string.IsNullOrWhiteSpace(current) && !installed.Contains(current))
                    installed.Add(current);
            }
            catch
            {
                // Settings unavailable; the known list alone is fine.
            }

            return installed;
        }

        // --- Settings (bound directly) -----------------------------------

        public bool AutoReconnect { get => _autoReconnect; set => Set(ref _autoReconnect, value); }
        /// <summary>
        /// Every setter routes through Set, so each real change notifies its own name, marks the
        /// draft dirty unless loading, and refreshes the preview.
        /// </summary>
        public bool ShowConnectionNotifications { get => _showConnectionNotifications; set => Set(ref _showConnectionNotifications, value); }
        public bool RememberLastCharacter { get => _rememberLastCharacter; set => Set(ref _rememberLastCharacter, value); }
        public bool RestoreSavedPreferences { get => _restoreSavedPreferences; set => Set(ref _restoreSavedPreferences, value); }
        public bool RememberLastPage { get => _rememberLastPage; set => Set(ref _rememberLastPage, value); }
        public bool ConfirmBeforeExit { get => _confirmBeforeExit; set => Set(ref _confirmBeforeExit, value); }
        public bool AutoScrollTerminal { get => _autoScrollTerminal; set => Set(ref _autoScrollTerminal, value); }
        public bool PauseAutoScrollOnReview { get => _pauseAutoScrollOnReview; set => Set(ref _pauseAutoScrollOnReview, value); }
        public bool PreserveCommandHistory { get => _preserveCommandHistory; set => Set(ref _preserveCommandHistory, value); }
        public int ConnectionTimeoutSeconds { get => _connectionTimeoutSeconds; set => Set(ref _connectionTimeoutSeconds, value); }
        public string TerminalFontFamily { get => _terminalFontFamily; set => Set(ref _terminalFontFamily, value); }
        public double TerminalFontSize { get => _terminalFontSize; set => Set(ref _terminalFontSize, value); }
        public bool TerminalBoldText { get => _terminalBoldText; set => Set(ref _terminalBoldText, value); }
        public double TerminalLineSpacing { get => _terminalLineSpacing; set => Set(ref _terminalLineSpacing, value); }
        public bool TerminalWrapText { get => _terminalWrapText; set => Set(ref _terminalWrapText, value); }
        public bool ShowTimestamps { get => _showTimestamps; set => Set(ref _showTimestamps, value); }
        public string TimestampFormat { get => _timestampFormat; set => Set(ref _timestampFormat, value); }
        public bool ShowSenderNames { get => _showSenderNames; set => Set(ref _showSenderNames, value); }
        public int TerminalScrollbackLimit { get => _terminalScrollbackLimit; set => Set(ref _terminalScrollbackLimit, value); }
        public string TerminalBackground { get => _terminalBackground; set => Set(ref _terminalBackground, value); }
        public string CommandInputColor { get => _commandInputColor; set => Set(ref _commandInputColor, value); }
        public int TerminalFontScalePercent { get => _terminalFontScalePercent; set => Set(ref _terminalFontScalePercent, value); }
        public bool HighContrastTerminal { get => _highContrastTerminal; set => Set(ref _highContrastTerminal, value); }
        public bool ReduceVisualEffects { get => _reduceVisualEffects; set => Set(ref _reduceVisualEffects, value); }
        public bool TooltipsEnabled { get => _tooltipsEnabled; set => Set(ref _tooltipsEnabled, value); }
        public bool KeyboardNavigationEnabled { get => _keyboardNavigationEnabled; set => Set(ref _keyboardNavigationEnabled, value); }
        public int UiScalePercent { get => _uiScalePercent; set => Set(ref _uiScalePercent, value); }
        public bool NotifyConnection { get => _notifyConnection; set => Set(ref _notifyConnection, value); }
        public bool NotifyDisconnection { get => _notifyDisconnection; set => Set(ref _notifyDisconnection, value); }
        public bool NotifyPrivateMessages { get => _notifyPrivateMessages; set => Set(ref _notifyPrivateMessages, value); }
        public bool NotifyParty { get => _notifyParty; set => Set(ref _notifyParty, value); }
        public bool NotifySystemMessages { get => _notifySystemMessages; set => Set(ref _notifySystemMessages, value); }

        // --- Actions ------------------------------------------------------

        /// <summary>Reloads values from the current settings into the working copy.</summary>
        public void LoadFromSettings()
        {
            // Suppresses dirty tracking for the whole copy; each setter still rebuilds the
            // preview, so a full load may rebuild it once per changed property.
            _loading = true;
            // Values are copied without clamping; clamping only happens on Save.
            var s = PortalSettings.Current;

            AutoReconnect = s.AutoReconnect;
            ShowConnectionNotifications = s.ShowConnectionNotifications;
            RememberLastCharacter = s.RememberLastCharacter;
            RestoreSavedPreferences = s.RestoreSavedPreferences;
            RememberLastPage = s.RememberLastPage;
            ConfirmBeforeExit = s.ConfirmBeforeExit;
            AutoScrollTerminal = s.AutoScrollTerminal;
            PauseAutoScrollOnReview = s.PauseAutoScrollOnReview;
            PreserveCommandHistory = s.PreserveCommandHistory;
            ConnectionTimeoutSeconds = s.ConnectionTimeoutSeconds;
            TerminalFontFamily = s.TerminalFontFamily;
            TerminalFontSize = s.TerminalFontSize;
            TerminalBoldText = s.TerminalBoldText;
            TerminalLineSpacing = s.TerminalLineSpacing;
            TerminalWrapText = s.TerminalWrapText;
            ShowTimestamps = s.ShowTimestamps;
            TimestampFormat = s.TimestampFormat;
            ShowSenderNames = s.ShowSenderNames;
            TerminalScrollbackLimit = s.TerminalScrollbackLimit;
            TerminalBackground = s.TerminalBackground;
            CommandInputColor = s.CommandInputColor;
            TerminalFontScalePercent = s.TerminalFontScalePercent;
            HighContrastTerminal = s.HighContrastTerminal;
            ReduceVisualEffects = s.ReduceVisualEffects;
            TooltipsEnabled = s.TooltipsEnabled;
            KeyboardNavigationEnabled = s.KeyboardNavigationEnabled;
            UiScalePercent = s.UiScalePercent;
            NotifyConnection = s.NotifyConnection;
            NotifyDisconnection = s.NotifyDisconnection;
            NotifyPrivateMessages = s.NotifyPrivateMessages;
            NotifyParty = s.NotifyParty;
            NotifySystemMessages = s.NotifySystemMessages;

            // Colors are stored per account, keyed by the trimmed username, so switching accounts
            // changes which colors load here.
            string acct = AccountKey;
            foreach (var row in AllColorRows())
                row.LoadHex(s.GetTerminalColor(acct, row.Key));
            // Assigned through the setter, so the selection reflects whichever preset the loaded
            // colors match, as decided by IdentifyPreset.
            SelectedPreset = TerminalColorPresets.IdentifyPreset(CurrentColorSnapshot());

            // Cleared before the dirty flag is reset so later edits are tracked again.
            _loading = false;
            HasUnsavedChanges = false;
            // One final rebuild and a full round of Preview* notifications ensure the preview
            // matches the loaded values even when no property changed value.
            RebuildPreview();
            OnPropertyChanged(nameof(HasUnsavedChanges));
            RaisePreviewProperties();
        }

        /// <summary>Persists the working copy, reapplies services, and raises
        /// <see cref="SettingsApplied"/>.</summary>
        public bool Save()
        {
            // Writes straight into the shared settings object; values are clamped or normalized
            // here so out-of-range or blank draft entries are never persisted.
            var s = PortalSettings.Current;

            s.AutoReconnect = AutoReconnect;
            s.ShowConnectionNotifications = ShowConnectionNotifications;
            s.RememberLastCharacter = RememberLastCharacter;
            s.RestoreSavedPreferences = RestoreSavedPreferences;
            s.RememberLastPage = RememberLastPage;
            s.ConfirmBeforeExit = ConfirmBeforeExit;
            s.AutoScrollTerminal = AutoScrollTerminal;
            s.PauseAutoScrollOnReview = PauseAutoScrollOnReview;
            s.PreserveCommandHistory = PreserveCommandHistory;
            // Example: a draft of 3 becomes 5 and 150 becomes 120; this range is wider at the
            // bottom than TimeoutOptions, whose smallest entry is 10.
            s.ConnectionTimeoutSeconds = Math.Clamp(ConnectionTimeoutSeconds, 5, 120);
            // Blank or whitespace-only becomes Consolas; anything else is trimmed but not checked
            // against the font list.
            s.TerminalFontFamily = string.IsNullOrWhiteSpace(TerminalFontFamily) ? "Consolas" : TerminalFontFamily.Trim();
            // The saved size range 8–32 is narrower than the preview's 6–40 clamp on the scaled
            // size.
            s.TerminalFontSize = Math.Clamp(TerminalFontSize, 8d, 32d);
            s.TerminalBoldText = TerminalBoldText;
            // Line spacing has no choice list in this view model, so the clamp to 0–24 is its only
            // limit.
            s.TerminalLineSpacing = Math.Clamp(TerminalLineSpacing, 0d, 24d);
            s.TerminalWrapText = TerminalWrapText;
            s.ShowTimestamps = ShowTimestamps;
            // The format string is stored as-is when non-blank; it is not validated as a date/time
            // pattern here.
            s.TimestampFormat = string.IsNullOrWhiteSpace(TimestampFormat) ? "HH:mm:ss" : TimestampFormat;
            s.ShowSenderNames = ShowSenderNames;
            // Example: 10 becomes 50 and 5000 becomes 2000, matching the ends of
            // ScrollbackOptions.
            s.TerminalScrollbackLimit = Math.Clamp(TerminalScrollbackLimit, 50, 2000);
            // Unparseable input becomes semi-transparent black, and a plain #RRGGBB gets an alpha
            // prefix added, as NormalizeBackground shows.
            s.TerminalBackground = NormalizeBackground(TerminalBackground);
            // Any string WPF's ColorConverter can parse is kept, trimmed; otherwise the fixed blue
            // is stored.
            s.CommandInputColor = NormalizeHex(CommandInputColor, "#4A90E2");
            s.TerminalFontScalePercent = Math.Clamp(TerminalFontScalePercent, 75, 200);
            s.HighContrastTerminal = HighContrastTerminal;
            s.ReduceVisualEffects = ReduceVisualEffects;
            s.TooltipsEnabled = TooltipsEnabled;
            s.KeyboardNavigationEnabled = KeyboardNavigationEnabled;
            // Same range as the ends of UiScaleOptions, 85 to 130 percent.
            s.UiScalePercent = Math.Clamp(UiScalePercent, 85, 130);
            s.NotifyConnection = NotifyConnection;
            s.NotifyDisconnection = NotifyDisconnection;
            s.NotifyPrivateMessages = NotifyPrivateMessages;
            s.NotifyParty = NotifyParty;
            s.NotifySystemMessages = NotifySystemMessages;

            // Colors go to the account given by the trimmed username at save time; a row with
            // unparseable hex is stored as that row's own default.
            string acct = AccountKey;
            foreach (var row in AllColorRows())
                s.SetTerminalColor(acct, row.Key, NormalizeHex(row.SelectedHex, row.DefaultHex));

            // Persists the settings object after all fields and colors are written; the color
            // configuration is reloaded only after that, so it can pick up the stored values.
            s.Save();
            TerminalColorConfiguration.Reload();

            // Refresh the in-memory view so the control reflects the clamped/normalized
            // values actually persisted (e.g. out-of-range manual entries get corrected).
            _loading = true;
            // Pulls the clamped and normalized values back into the draft, so the window shows
            // exactly what was stored; LoadFromSettings sets and clears the loading flag on its
            // own as well.
            LoadFromSettings();
            _loading = false;

            HasUnsavedChanges = false;
            OnPropertyChanged(nameof(HasUnsavedChanges));

            // Raised last, after the draft is consistent with the stored settings, so handlers
            // that read this view model see the saved values.
            SettingsApplied?.Invoke(this, EventArgs.Empty);
            // No failure path is reported through the return value; exceptions from persisting
            // propagate to the caller instead.
            return true;
        }

        /// <summary>Discards unsaved edits by reloading saved values.</summary>
        public void Cancel()
        {
            // Reloading from PortalSettings.Current discards the draft, because nothing reaches
            // Current until Save.
            LoadFromSettings();
        }

        /// <summary>Resets all editable settings to factory defaults (keeps previews in sync).</summary>
        public void RestoreDefaults()
        {
            // Create an empty PortalSettings model (not Current) to avoid
            // a temp model staying as the singleton.
            var d = new PortalSettings();
            // Prevents each assignment from marking the draft dirty one by one; the dirty flag is
            // set once at the end instead.
            _loading = true;

            AutoReconnect = d.AutoReconnect;
            ShowConnectionNotifications = d.ShowConnectionNotifications;
            RememberLastCharacter = d.RememberLastCharacter;
            RestoreSavedPreferences = d.RestoreSavedPreferences;
            RememberLastPage = d.RememberLastPage;
            ConfirmBeforeExit = d.ConfirmBeforeExit;
            AutoScrollTerminal = d.AutoScrollTerminal;
            PauseAutoScrollOnReview = d.PauseAutoScrollOnReview;
            PreserveCommandHistory = d.PreserveCommandHistory;
            ConnectionTimeoutSeconds = d.ConnectionTimeoutSeconds;
            TerminalFontFamily = d.TerminalFontFamily;
            TerminalFontSize = d.TerminalFontSize;
            TerminalBoldText = d.TerminalBoldText;
            TerminalLineSpacing = d.TerminalLineSpacing;
            TerminalWrapText = d.TerminalWrapText;
            ShowTimestamps = d.ShowTimestamps;
            TimestampFormat = d.TimestampFormat;
            ShowSenderNames = d.ShowSenderNames;
            TerminalScrollbackLimit = d.TerminalScrollbackLimit;
            TerminalBackground = d.TerminalBackground;
            CommandInputColor = d.CommandInputColor;
            TerminalFontScalePercent = d.TerminalFontScalePercent;
            HighContrastTerminal = d.HighContrastTerminal;
            ReduceVisualEffects = d.ReduceVisualEffects;
            TooltipsEnabled = d.TooltipsEnabled;
            KeyboardNavigationEnabled = d.KeyboardNavigationEnabled;
            UiScalePercent = d.UiScalePercent;
            NotifyConnection = d.NotifyConnection;
            NotifyDisconnection = d.NotifyDisconnection;
            NotifyPrivateMessages = d.NotifyPrivateMessages;
            NotifyParty = d.NotifyParty;
            NotifySystemMessages = d.NotifySystemMessages;

            // Colors come from the catalog's per-category defaults rather than from any preset.
            foreach (var row in AllColorRows())
                row.LoadHex(TerminalColorCatalog.DefaultFor(row.Key));

            _loading = false;
            // Set to true even if the defaults equal the saved values, since nothing has been
            // written to PortalSettings.Current yet.
            HasUnsavedChanges = true;
            RebuildPreview();
            OnPropertyChanged(nameof(HasUnsavedChanges));
            RaisePreviewProperties();
        }

        /// <summary>
        /// Re-enumerated lazily on every call, so callers always see the current rows; terminal
        /// rows come before chat rows.
        /// </summary>
        private IEnumerable<TerminalColorRowViewModel> AllColorRows() =>
            TerminalColorRows.Concat(ChatColorRows);

        // --- Helpers -------------------------------------------------------

        /// <summary>The currently edited (not yet saved) hex for a category key.</summary>
        private string DraftColor(string key)
        {
            // Finds the first row whose key matches case-insensitively; no row, or a row whose
            // SelectedHex is null, falls back to the catalog default.
            return AllColorRows().FirstOrDefault(r => string.Equals(r.Key, key, StringComparison.OrdinalIgnoreCase))?.SelectedHex
                   ?? TerminalColorCatalog.DefaultFor(key);
        }

        /// <summary>
        /// Called back by every color row; does nothing during bulk loads so that loading saved or
        /// default colors is not counted as an edit.
        /// </summary>
        private void OnColorChanged()
        {
            if (_loading) return;

            HasUnsavedChanges = true;
            OnPropertyChanged(nameof(HasUnsavedChanges));

            // A manual edit can make the colors match a different preset, or none, so the
            // selection follows whatever IdentifyPreset reports.
            string current = TerminalColorPresets.IdentifyPreset(CurrentColorSnapshot());
            if (!string.Equals(_selectedPreset, current, StringComparison.Ordinal))
            {
                _selectedPreset = current;
                OnPropertyChanged(nameof(SelectedPreset));
            }

            // Color changes feed both the preview lines and PreviewForeground, so both are
            // refreshed.
            RebuildPreview();
            RaisePreviewProperties();
        }

        /// <summary>
        /// Returns false and does nothing when the value is unchanged under the type's default
        /// equality, so re-assigning the same value neither notifies nor marks the draft dirty.
        /// </summary>
        private bool Set<T>(ref T field, T value, [CallerMemberName] string? name = null)
        {
            // Strings compare by ordinal value here, so a change of letter case counts as a
            // change.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(name);

            // During loading the field still changes and notifies, but the dirty flag is left for
            // the loader to set.
            if (!_loading)
            {
                HasUnsavedChanges = true;
                OnPropertyChanged(nameof(HasUnsavedChanges));
            }

            // Runs for any property, including ones that do not affect the preview, and also while
            // loading.
            RebuildPreview();
            RaisePreviewProperties();
            return true;
        }

        /// <summary>
        /// The Preview* properties are computed and have no setters, so bindings only re-read them
        /// when these names are raised explicitly.
        /// </summary>
        private void RaisePreviewProperties()
        {
            OnPropertyChanged(nameof(PreviewBackground));
            OnPropertyChanged(nameof(PreviewForeground));
            OnPropertyChanged(nameof(PreviewFontFamily));
            OnPropertyChanged(nameof(PreviewFontSize));
            OnPropertyChanged(nameof(PreviewFontWeight));
            OnPropertyChanged(nameof(PreviewWrap));
            OnPropertyChanged(nameof(PreviewCommandInput));
        }

        // --- Live preview rendering ---------------------------------------

        /// <summary>Coloured terminal lines reflecting the current draft values.</summary>
        private void RebuildPreview()
        {
            // Cleared and refilled each time, so each line's brushes reflect the draft colors at
            // the moment of the call.
            PreviewLines.Clear();

            // Room entry: title, description, exits, then items and equipment.
            PreviewLines.Add(Line(Segment("The Crossroads of Valorian", "roomTitle", bold: true)));
            // The second argument of each Segment is a color-category key; a key with no matching
            // row falls back to TerminalColorCatalog.DefaultFor for that key, and to white if that
            // does not parse.
            PreviewLines.Add(Line(Segment("You stand at an ancient stone crossroads beneath towering oak trees. ", "roomDescription"), Segment("A weathered fountain sits in the center of the square.", "roomDescription")));
            PreviewLines.Add(Line(Segment("A narrow trail disappears into the dark forest to the north, while a ", "roomDescription"), Segment("cobblestone road leads south toward the city gates.", "roomDescription")));
            PreviewLines.Add(Line(Segment("Obvious exits: ", "roomDescription"), Segment("north", "exitDirection", bold: true), Segment(", ", "roomDescription"), Segment("south", "exitDirection", bold: true), Segment(", ", "roomDescription"), Segment("east", "exitDirection", bold: true), Segment(", west", "exitDirection", bold: true)));
            PreviewLines.Add(Line(Segment("A rusty iron sword lies here.", "itemLoot")));
            PreviewLines.Add(Line(Segment("A small leather pouch rests beside the fountain.", "itemLoot")));
            PreviewLines.Add(Line(Segment(">> Equipment: ", "equipmentInventory", bold: true), Segment("Iron Helm [head], ", "equipmentInventory"), Segment("Chain Mail [chest]", "equipmentInventory")));
            PreviewLines.Add(Line(Segment(">> Inventory: ", "equipmentInventory", bold: true), Segment("Health Potion x2, Torch x1", "equipmentInventory")));

            // NPCs & players.
            PreviewLines.Add(Line(Segment("A traveling merchant is standing here.", "friendlyNpc")));
            PreviewLines.Add(Line(Segment("A Valorian city guard watches the road.", "friendlyNpc")));
            PreviewLines.Add(Line(Segment("A snarling forest wolf prowls nearby.", "hostileNpc")));
            PreviewLines.Add(Line(Segment("A goblin raider is lurking in the shadows.", "hostileNpc")));
            PreviewLines.Add(Line(Segment("Aric the Warrior is standing here.", "playerName")));
            PreviewLines.Add(Line(Segment("Elowen the Mage is standing here.", "playerName")));

            // Combat, spells, healing, and gains.
            PreviewLines.Add(Line(Segment("The goblin raider strikes you for ", "combatDamage"), Segment("12", "combatDamage", bold: true), Segment(" damage!", "combatDamage")));
            PreviewLines.Add(Line(Segment("You strike the goblin raider for ", "combatDamage"), Segment("18", "combatDamage", bold: true), Segment(" damage.", "combatDamage")));
            PreviewLines.Add(Line(Segment("Elowen casts a shimmering shield of protection.", "magicSpell")));
            PreviewLines.Add(Line(Segment("The merchant restores ", "healing"), Segment("15", "healing", bold: true), Segment(" health.", "healing")));
            PreviewLines.Add(Line(Segment("You gain ", "expReward"), Segment("45", "expReward", bold: true), Segment(" experience points.", "expReward")));
            PreviewLines.Add(Line(Segment("You receive ", "currency"), Segment("12", "currency", bold: true), Segment(" gold coins.", "currency")));

            // Messages, errors, and death.
            PreviewLines.Add(Line(Segment("[System] ", "systemMessage", bold: true), Segment("Your health is getting low.", "systemMessage")));
            PreviewLines.Add(Line(Segment("[World] ", "broadcast", bold: true), Segment("A distant bell rings across Valorian.", "broadcast")));
            PreviewLines.Add(Line(Segment("[Gossip] ", "broadcast", bold: true), Segment("Thorn: Anyone for the goblin caves?", "broadcast")));
            PreviewLines.Add(Line(Segment("[Tell] ", "privateCommunication", bold: true), Segment("Elowen tells you, \"Watch your back!\"", "privateCommunication")));
            PreviewLines.Add(Line(Segment("[Party] ", "party", bold: true), Segment("Aric: Let's move out.", "party")));
            PreviewLines.Add(Line(Segment("Error: ", "error", bold: true), Segment("You cannot go that way.", "error")));
            PreviewLines.Add(Line(Segment("Warning: ", "error"), Segment("Your weapon is at low durability.", "systemMessage")));
            PreviewLines.Add(Line(Segment("You have been slain!", "combatDamage", bold: true)));
            PreviewLines.Add(Line(Segment("You feel the cold embrace of death...", "systemMessage")));

            // Ambient narrative and mixed-colour lines.
            PreviewLines.Add(Line(Segment("The moon hangs low over Valorian, casting long shadows", "roomDescription")));
            PreviewLines.Add(Line(Segment("across the cobblestones. A cool breeze carries the scent of damp earth and woodsmoke.", "roomDescription")));
            PreviewLines.Add(Line(Segment("Heavy rain pours from the darkened sky, turning the stone road into a shallow river of mud.", "roomDescription")));
            PreviewLines.Add(Line(Segment("Thunder rumbles in the distance.", "systemMessage")));
            // Mixes several categories on one line so that contrast between neighboring colors can
            // be judged in the preview.
            PreviewLines.Add(Line(Segment("You ", "normalText"), Segment("find", "itemLoot", bold: true), Segment(" a ", "normalText"), Segment("crystal wand", "magicSpell"), Segment(" amongst the ", "normalText"), Segment("rubble", "roomDescription"), Segment(".", "normalText")));
            // The command echo uses the "promptInput" category; the separate CommandInputColor
            // setting is exposed only through PreviewCommandInput.
            PreviewLines.Add(Line(Segment("> ", "promptInput", bold: true), Segment("look", "promptInput")));
        }

        /// <summary>A single coloured segment of a preview line.</summary>
        private TerminalSegment Segment(string text, string key, bool bold = false)
        {
            // Brush built from the draft hex, with the catalog default as fallback and white as
            // last resort.
            Brush brush = ColorBrush(DraftColor(key), TerminalColorCatalog.DefaultFor(key));
            // The generic TerminalColor.Default is set while BrushOverride carries the actual
            // draft color for the preview.
            return new TerminalSegment
            {
                Text = text,
                Color = TerminalColor.Default,
                BrushOverride = brush,
                Bold = bold
            };
        }

        /// <summary>Joins coloured segments into a single preview line.</summary>
        internal static SettingsPreviewLine Line(params TerminalSegment[] segments) => new(segments);

        // --- Utility helpers ----------------------------------------------

        /// <summary>Builds a frozen, bind-friendly brush from an ARGB hex string.</summary>
        private static Brush ColorBrush(string hex, string fallback)
        {
            // Tries the requested hex, then the fallback; only when both fail does the brush
            // become white.
            Color color;
            if (!TryParse(hex, out color) && !TryParse(fallback, out color))
                color = Colors.White;

            var brush = new SolidColorBrush(color);
            // Freezing makes the brush immutable, which WPF needs to share it across threads, and
            // drops change tracking.
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Accepts any string WPF's ColorConverter understands, including named colors and #RGB,
        /// #RRGGBB or #AARRGGBB forms.
        /// </summary>
        private static bool TryParse(string? hex, out Color color)
        {
            // The out value must be assigned on every path; white is the value left on failure.
            color = Colors.White;
            // Blank input fails without calling the converter.
            if (string.IsNullOrWhiteSpace(hex))
                return false;

            try
            {
                // The converter throws on unrecognized text; the catch below turns that into a
                // false result.
                if (ColorConverter.ConvertFromString(hex) is Color parsed)
                {
                    color = parsed;
                    return true;
                }
            }
            catch
            {
                // Fall through to fallback color.
            }

            return false;
        }

        /// <summary>
        /// Keeps the trimmed input when it parses as a color, otherwise returns the fallback
        /// unchanged; null or blank input always takes the fallback.
        /// </summary>
        private static string NormalizeHex(string? hex, string fallback)
            => TryParse(hex, out _) ? hex!.Trim() : fallback;

        /// <summary>
        /// Defaults the background to black at 70% opacity, matching the terminal overlay.
        /// </summary>
        private static string NormalizeBackground(string? hex)
        {
            // Invalid or blank input becomes #B3000000, whose alpha byte B3 is about 70% opacity.
            string normalized = NormalizeHex(hex, "#B3000000");
            // Example: "#112233" has length 7, so it becomes "#B3112233"; "#80112233" has length 9
            // and is kept; a named color such as "Red" is kept as given.
            if (normalized.Length == 7 && normalized[0] == '#')
                return "#B3" + normalized[1..];
            return normalized;
        }

        /// <summary>
        /// With CallerMemberName the calling property's own name is used when no name is passed.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string? name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}

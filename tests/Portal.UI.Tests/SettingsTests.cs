/*
 * Tests PortalSettings round trips through its file, calling the private static Load by reflection
 * so values are read back from disk rather than from the in-memory Current. It also checks
 * terminal colour preset recognition, part of the extended colour palette and the first-run
 * checklist, which saves its progress into the same settings file.
 */
using System.Reflection;

namespace Portal.UI.Tests;

public class SettingsTests
{
    /// <summary>
    /// Load is non-public and static; invoking it builds a new instance from the saved file.
    /// </summary>
    private static PortalSettings LoadFromDisk() =>
        (PortalSettings)typeof(PortalSettings).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null)!;

    /// <summary>
    /// Gives a map of every catalogue category key to the colour the account currently uses.
    /// </summary>
    private static Dictionary<string, string> ColorsOf(PortalSettings settings, string account) =>
        TerminalColorCatalog.Categories.ToDictionary(c => c.Key, c => settings.GetTerminalColor(account, c.Key));

    [Fact]
    public void PresetAppliedToAnAccountIsIdentifiedAgainAndAnEditMakesItCustom()
    {
        var settings = new PortalSettings();
        Assert.Equal(TerminalColorPresets.PortalDefaultKey, TerminalColorPresets.IdentifyPreset(ColorsOf(settings, "ann")));

        foreach (var (key, hex) in TerminalColorPresets.GetPreset(TerminalColorPresets.ClassicAnsiKey)!)
            settings.SetTerminalColor("ann", key, hex.ToLowerInvariant());
        // The padded, upper-cased account name still finds the colours, so account keys are
        // trimmed and compared without case.
        Assert.Equal(TerminalColorPresets.ClassicAnsiKey, TerminalColorPresets.IdentifyPreset(ColorsOf(settings, " ANN ")));
        Assert.Equal(TerminalColorPresets.PortalDefaultKey, TerminalColorPresets.IdentifyPreset(ColorsOf(settings, "someone else")));

        // Changing one category away from the preset makes the whole set read as Custom.
        settings.SetTerminalColor("ann", "roomTitle", "#123456");
        Assert.Equal(TerminalColorPresets.CustomKey, TerminalColorPresets.IdentifyPreset(ColorsOf(settings, "ann")));
        Assert.Null(TerminalColorPresets.GetPreset(TerminalColorPresets.CustomKey));
    }

    [Fact]
    public void ExtendedPaletteIndexesEightToFifteenAreTheBrightColors()
    {
        // Parse builds WPF brushes, so the palette lookup it uses for 38;5;n is read directly.
        var xterm = typeof(TerminalColors).GetMethod("XtermRgb", BindingFlags.NonPublic | BindingFlags.Static)!;
        // Index 1 is from the normal-intensity half, while 8, 9, 11 and 15 must map to the bright
        // half.
        Assert.Equal(new uint[] { 0xAA0000, 0x555555, 0xFF5555, 0xFFFF55, 0xFFFFFF },
            new[] { 1, 8, 9, 11, 15 }.Select(i => (uint)xterm.Invoke(null, new object[] { i })!));
    }

    [Fact]
    public void SavedSettingsLoadBackWithOutOfRangeValuesClamped()
    {
        var settings = PortalSettings.Current;
        settings.Username = "saver";
        settings.ConnectionTimeoutSeconds = 300;
        settings.TerminalBackground = "#1E1E1E";
        settings.SetTerminalColor("saver", "roomTitle", "#010203");
        settings.Save();

        Assert.StartsWith(TestHome.Root, PortalSettings.FilePath);
        var loaded = LoadFromDisk();
        Assert.Equal("saver", loaded.Username);
        // 300 is saved but loads back clamped to 120.
        Assert.Equal(120, loaded.ConnectionTimeoutSeconds);
        // A six-digit colour loads back with an alpha byte added in front.
        Assert.Equal("#B31E1E1E", loaded.TerminalBackground);
        Assert.Equal("#010203", loaded.GetTerminalColor("saver", "roomTitle"));

        File.WriteAllText(PortalSettings.FilePath, "{ not json");
        // Unparseable JSON falls back to defaults, so the timeout is 30.
        Assert.Equal(30, LoadFromDisk().ConnectionTimeoutSeconds);
        // The settings are saved again, so later tests that load from disk do not meet the broken
        // file.
        settings.Save();
    }

    [Fact]
    public void AccountAndCharacterKeysIgnoreCaseAfterLoading()
    {
        var settings = PortalSettings.Current;
        settings.SetTerminalColor("Bob", "roomTitle", "#010203");
        settings.CombatQuickBarByCharacter["Hero"] = new List<string> { "slash" };
        settings.LastCharacterByAccount["Bob"] = "Hero";
        settings.Save();

        var loaded = LoadFromDisk();
        // The keys were saved with other casing, so the loaded dictionaries must compare keys
        // without case.
        Assert.Equal("#010203", loaded.GetTerminalColor("bob", "roomTitle"));
        Assert.Equal("slash", Assert.Single(loaded.CombatQuickBarByCharacter["HERO"]));
        Assert.Equal("Hero", loaded.LastCharacterByAccount["bob"]);
    }

    [Fact]
    public void FirstRunChecklistCompletesWhenEveryCategoryIsCoveredAndIsSaved()
    {
        var firstRun = FirstRunService.Instance;
        // The service is a singleton, so its state is reset before covering anything.
        firstRun.ResetState();
        var covered = new List<FirstRunService.FirstRunCategory>();
        firstRun.CategoryCovered += (_, c) => covered.Add(c);

        // None and All are combined flag values, not checklist items. Asserting before each cover
        // shows that only the last real category completes the run.
        foreach (var category in Enum.GetValues<FirstRunService.FirstRunCategory>()
                     .Where(c => c is not (FirstRunService.FirstRunCategory.None or FirstRunService.FirstRunCategory.All)))
        {
            Assert.False(firstRun.IsCompleted);
            firstRun.CoverCategory(category);
        }

        Assert.True(firstRun.IsCompleted);
        // One event fired for each of the seven real categories.
        Assert.Equal(7, covered.Count);
        var saved = LoadFromDisk();
        Assert.True(saved.FirstRunCompleted);
        Assert.Equal((int)FirstRunService.FirstRunCategory.All, saved.FirstRunCategoriesCovered);

        firstRun.ResetState();
        // Resetting also saves, since the file no longer shows completion.
        Assert.False(LoadFromDisk().FirstRunCompleted);
    }
}

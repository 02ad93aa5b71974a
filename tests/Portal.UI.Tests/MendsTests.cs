using System.Reflection;

namespace Portal.UI.Tests;

/// <summary>
/// The issue-11 mends whose code runs without WPF (RadioTests covers the radio's load order); the
/// others touch WPF types and are checked by reading the code.
/// </summary>
public class MendsTests
{
    [Fact]
    public void AccountAndCharacterKeysIgnoreCaseAfterLoading()
    {
        var settings = PortalSettings.Current;
        settings.SetTerminalColor("Bob", "roomTitle", "#010203");
        settings.CombatQuickBarByCharacter["Hero"] = new List<string> { "slash" };
        settings.LastCharacterByAccount["Bob"] = "Hero";
        settings.Save();

        var loaded = (PortalSettings)typeof(PortalSettings)
            .GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null)!;
        Assert.Equal("#010203", loaded.GetTerminalColor("bob", "roomTitle"));
        Assert.Equal("slash", Assert.Single(loaded.CombatQuickBarByCharacter["HERO"]));
        Assert.Equal("Hero", loaded.LastCharacterByAccount["bob"]);
    }
}

using System.Runtime.CompilerServices;

// PortalSettings.Current and the services are process-wide singletons: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Portal.UI.Tests;

/// <summary>
/// Points HOME and XDG_DATA_HOME at a fresh temp folder before any test runs, so settings,
/// radio and first-run files are written there and never to the user's own folders.
/// </summary>
internal static class TestHome
{
    public static string Root { get; } = Path.Combine(Path.GetTempPath(), "portal-ui-tests-" + Guid.NewGuid().ToString("N"));

    [ModuleInitializer]
    internal static void Initialize()
    {
        // LocalApplicationData is XDG_DATA_HOME, and only when that folder exists.
        var data = Directory.CreateDirectory(Path.Combine(Root, "data")).FullName;
        Environment.SetEnvironmentVariable("HOME", Root);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
    }

    /// <summary>The folder the client saves into (LocalApplicationData/Portal).</summary>
    public static string PortalFolder =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Portal");
}

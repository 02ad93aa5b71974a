/*
 * Saves and loads named JSON snapshots of the main window's position, size and state in a layouts
 * folder under the user's local application data. Blank names map to the "default" profile and
 * other names are trimmed, so the save, load and delete methods all resolve the same file name.
 * Saving also records which windows are detached, while loading applies only the main window's
 * bounds and state. Load failures report false instead of throwing.
 */
using System.IO;
using System.Text.Json;
using System.Windows;

namespace Portal.UI
{
    /// <summary>
    /// Saves and restores the window layout (position, size, detached windows) to JSON files
    /// so the user can switch between different layout profiles.
    /// </summary>
    public sealed class WorkspaceLayoutManager
    {
        private static readonly string LayoutDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Portal", "layouts");

        private static readonly string DefaultProfile = "default";

        public WorkspaceLayoutManager()
        {
            // Creating an existing directory is harmless, so every instance can call this.
            Directory.CreateDirectory(LayoutDir);
        }

        public void SaveProfile(string name, Window mainWindow, DetachableWindowManager detachableManager)
        {
            // "  work " saves to work.json; an empty or blank name saves to default.json.
            name = string.IsNullOrWhiteSpace(name) ? DefaultProfile : name.Trim();

            var profile = new LayoutProfile
            {
                Name = name,
                MainWindowLeft = mainWindow.Left,
                MainWindowTop = mainWindow.Top,
                MainWindowWidth = mainWindow.Width,
                MainWindowHeight = mainWindow.Height,
                MainWindowState = mainWindow.WindowState.ToString(),
                DetachedWindows = detachableManager?.GetDetachedKeys() ?? new List<string>(),
                SavedAt = DateTime.UtcNow
            };

            var path = Path.Combine(LayoutDir, name + ".json");
            var json = JsonSerializer.Serialize(profile, new JsonSerializerOptions { WriteIndented = true });
            // An existing profile with the same name is overwritten.
            File.WriteAllText(path, json);
        }

        public bool LoadProfile(string name, Window mainWindow)
        {
            name = string.IsNullOrWhiteSpace(name) ? DefaultProfile : name.Trim();
            var path = Path.Combine(LayoutDir, name + ".json");
            if (!File.Exists(path))
                return false;

            try
            {
                var json = File.ReadAllText(path);
                var profile = JsonSerializer.Deserialize<LayoutProfile>(json);
                if (profile == null)
                    return false;

                // Bounds are set before the state so a maximized window keeps these bounds to
                // return to when restored.
                mainWindow.Left = profile.MainWindowLeft;
                mainWindow.Top = profile.MainWindowTop;
                mainWindow.Width = profile.MainWindowWidth;
                mainWindow.Height = profile.MainWindowHeight;

                // An unrecognised state string leaves the current window state unchanged.
                if (Enum.TryParse<WindowState>(profile.MainWindowState, out var state))
                {
                    mainWindow.WindowState = state;
                }

                return true;
            }
            catch
            {
                // Read or parse errors report the profile as not loaded.
                return false;
            }
        }

        public IReadOnlyList<string> ListProfiles()
        {
            var profiles = new List<string>();
            // Profile names come back without the .json extension, in the same form SaveProfile
            // and LoadProfile accept.
            foreach (var file in Directory.GetFiles(LayoutDir, "*.json"))
            {
                profiles.Add(Path.GetFileNameWithoutExtension(file));
            }
            return profiles;
        }

        public void DeleteProfile(string name)
        {
            name = string.IsNullOrWhiteSpace(name) ? DefaultProfile : name.Trim();
            var path = Path.Combine(LayoutDir, name + ".json");
            // Deleting a profile that does not exist does nothing.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.IO;

namespace Portal.UI;

/// <summary>
/// Resolves bundled spell/ability artwork by skill id + category.
///
/// The slot/cell consumers (SpellIconBrushConverter, SkillIconPathConverter) pass
/// in the skill id (skill record's stable identifier), the category string from
/// the catalog ("spell", "ability", etc.), and the passive flag. The file name is
/// spell_&lt;id&gt;.png for the spell category and ability_&lt;id&gt;.png otherwise.
/// When no such file exists the resolver returns null and the caller decides
/// what to fall back to.
/// </summary>
internal static class SpellAbilityArtwork
{
    // Pack + runtime lookup base. Pack URI is preferred because the asset is
    // included in the compiled binary; otherwise a file next to the executable
    // is used so the assets folder can also be shipped loose.
    /// <summary>
    /// The pack URI names the Portal.UI assembly's WPF resources, which is also where the
    /// existence check looks.
    /// </summary>
    private const string PackPrefix     = "pack://application:,,,/Portal.UI;component/Assets/Images/SpellsAbilities/";

    // Caches whether an embedded resource exists, keyed by file name.
    private static readonly ConcurrentDictionary<string, bool> ExistenceCache = new(StringComparer.OrdinalIgnoreCase);

    public static bool IsSpellCategory(string? category)
        => string.Equals(category, "spell", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Resolves a pack URI for the given skill, or returns null when no
    /// dedicated artwork exists. Callers decide what to fall back to.
    /// </summary>
    public static string? ResolvePackUri(string? skillId, string? category, bool passive)
    {
        string token = Sanitize(skillId);
        if (token.Length == 0) return null;

        // Every category other than "spell", including null, maps to the "ability_" prefix. The
        // passive flag does not affect the file name.
        string fileName = (IsSpellCategory(category) ? "spell_" : "ability_") + token + ".png";

        // Embedded asset first.
        if (IsEmbedded(fileName))
            return PackPrefix + fileName;

        // Then loose file next to the executable.
        var runtimePath = RuntimeFilePath(fileName);
        if (runtimePath != null) return runtimePath;

        return null;
    }

    private static string? RuntimeFilePath(string fileName)
    {
        try
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Assets", "Images", "SpellsAbilities", fileName);
            // Returns a plain file path rather than a pack URI. Any path or IO error counts as not
            // found.
            return File.Exists(full) ? full : null;
        }
        catch { return null; }
    }

    /// <summary>
    /// Replaces anything that isn't a lowercase ASCII letter, digit, or
    /// underscore with an underscore so the filename is always safe to
    /// compose. A blank id yields an empty string so the caller knows to
    /// skip the lookup.
    /// </summary>
    public static string Sanitize(string? skillId)
    {
        if (string.IsNullOrWhiteSpace(skillId)) return string.Empty;

        var sb = new System.Text.StringBuilder(skillId.Length);
        // Whitespace is trimmed before mapping, so "  Fire Bolt " becomes "fire_bolt". Different
        // ids can map to the same token, such as "a-b" and "a.b", which both become "a_b".
        var lower = skillId.Trim().ToLowerInvariant();
        foreach (var c in lower)
        {
            sb.Append((c is >= 'a' and <= 'z') || (c is >= '0' and <= '9') || c == '_' ? c : '_');
        }
        return sb.ToString();
    }

    private static bool IsEmbedded(string fileName)
    {
        return ExistenceCache.GetOrAdd(fileName, static f =>
        {
            try
            {
                // The stream is opened only to test for presence and is disposed immediately.
                using var stream = Application.GetResourceStream(new Uri(PackPrefix + f))?.Stream;
                return stream != null;
            }
            catch { return false; }
        });
    }
}

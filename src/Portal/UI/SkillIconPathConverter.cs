using System;
using System.Windows.Data;
using Portal.Protocol;

namespace Portal.UI;

/// <summary>
/// Resolves the artwork source for a spell/ability cell from a variety of
/// inputs so it can be reused across the Spellbook grid, Actions memorized
/// list, and Combat slot grid without caring about which view model shape
/// each call site is bound to.
///
/// Accepts: SkillRecord, SpellbookItem, CombatSlot, ArsenalItem, or
/// a raw string icon name.
///
/// Resolution order:
///   1. Embedded spell/ability artwork, keyed by canonical SkillId.
///   2. Legacy icon-name path (skill.Icon) — current behavior.
///   3. Placeholder image when no icon name is available or anything fails.
///      Never throws.
/// </summary>
public class SkillIconPathConverter : IValueConverter
{
    /// <summary>
    /// Returned for any input with no artwork and no icon name, and whenever resolution throws.
    /// </summary>
    private const string PlaceholderPath = "/Assets/charpanelimages/eq-naked.png";

    public object? Convert(object? value, Type targetType, object? parameter,
        System.Globalization.CultureInfo culture)
    {
        try
        {
            // Normalise the input to (iconName, skillId, category, passive).
            string? icon = null;
            string? skillId = null;
            string? category = null;
            bool passive = false;
            switch (value)
            {
                // The legacy icon name comes from the skill's Name, not a separate icon field.
                case SkillRecord s:
                    icon = s.Name;
                    skillId = s.SkillId;
                    category = s.Category;
                    passive = s.IsPassive;
                    break;
                case SpellbookItem si:
                    icon = si.Skill?.Name;
                    skillId = si.Skill?.SkillId;
                    category = si.Skill?.Category;
                    // A wrapper with no skill counts as passive. Skill id and category are null in
                    // that case, so the artwork lookup returns null and the flag changes nothing
                    // here.
                    passive = si.Skill?.IsPassive ?? true;
                    break;
                case CombatSlot cs:
                    icon = cs.SlottedSkill?.Name;
                    skillId = cs.SlottedSkill?.SkillId;
                    category = cs.SlottedSkill?.Category;
                    passive = cs.SlottedSkill?.IsPassive ?? true;
                    break;
                case ArsenalItem arsenal:
                    icon = arsenal.Skill?.Name;
                    skillId = arsenal.Skill?.SkillId;
                    category = arsenal.Skill?.Category;
                    passive = arsenal.Skill?.IsPassive ?? true;
                    break;
                // A bare string supplies only an icon name, so tier 1 always misses and the string
                // goes straight to the legacy path.
                case string str:
                    icon = str;
                    break;
            }

            // Tier 1: embedded artwork. Checked before the icon-name path so
            // the new PNGs actually drive the UI; ship even if Icon is null.
            string? embedded = SpellAbilityArtwork.ResolvePackUri(skillId, category, passive);
            if (embedded != null) return embedded;

            // Tier 2: legacy icon-name path. Some designs store the icon name
            // without .png in the catalog; normalise to lowercase with dashes.
            if (!string.IsNullOrWhiteSpace(icon))
            {
                // Only spaces are replaced. "Fire Bolt" becomes
                // "/Assets/skillicons/fire-bolt.png", and other characters pass through unchanged.
                var normalized = icon.ToLowerInvariant().Replace(' ', '-');
                return $"/Assets/skillicons/{normalized}.png";
            }

            // Tier 3: placeholder image.
            return PlaceholderPath;
        }
        catch
        {
            return PlaceholderPath;
        }
    }

    public object ConvertBack(object? value, Type targetType, object? parameter,
        System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

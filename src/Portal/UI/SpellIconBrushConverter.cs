using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Portal.Protocol;

namespace Portal.UI;

/// <summary>
/// Resolves a skill value (or icon name) into a brush that draws spell or
/// ability artwork inside a slot/cell.
///
/// Precedence (highest first):
///   1. Bundled spell/ability artwork keyed on the skill's catalog SkillId
///      and its Category. The SpellAbilityArtwork resolver checks the
///      embedded resource and then the runtime file path.
///   2. Drawn fallback brush for passives, spells (star glyph) and
///      abilities (sword) when no artwork file exists.
/// </summary>
public sealed class SpellIconBrushConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter,
        System.Globalization.CultureInfo culture)
    {
        try
        {
            string? skillId = null;
            string? category = null;
            bool passive = false;
            // Stays false for null, for unknown types and for wrappers with no skill, and those
            // all get the empty-slot brush.
            bool hasSkill = false;

            switch (value)
            {
                case SkillRecord s:
                    skillId = s.SkillId;
                    category = s.Category;
                    passive = s.IsPassive;
                    hasSkill = true;
                    break;
                case SpellbookItem sb:
                    // Unlike the other wrapper cases, this one has no null guard. A null Skill
                    // throws, and the catch returns the empty-slot brush.
                    skillId = sb.Skill.SkillId;
                    category = sb.Skill.Category;
                    passive = sb.Skill.IsPassive;
                    hasSkill = true;
                    break;
                case MemorizedSpellSlot ms when ms.Skill != null:
                    skillId = ms.Skill.SkillId;
                    category = ms.Skill.Category;
                    passive = ms.Skill.IsPassive;
                    hasSkill = true;
                    break;
                case CombatSlot cs when cs.SlottedSkill != null:
                    skillId = cs.SlottedSkill.SkillId;
                    category = cs.SlottedSkill.Category;
                    passive = cs.SlottedSkill.IsPassive;
                    hasSkill = true;
                    break;
                case ArsenalItem ai when ai.Skill != null:
                    skillId = ai.Skill.SkillId;
                    category = ai.Skill.Category;
                    passive = ai.Skill.IsPassive;
                    hasSkill = true;
                    break;
                case string sid:
                    // Bare skill id. A whitespace-only value means
                    // "no skill in this slot".
                    skillId = sid;
                    // A bare string has no category or passive flag. Without artwork it always
                    // gets the ability brush.
                    hasSkill = !string.IsNullOrWhiteSpace(sid);
                    break;
            }

            if (!hasSkill) return EmptySlotBrush;

            // Tier 1: bundled spell/ability PNG art; null when no file exists.
            string? embedded = SpellAbilityArtwork.ResolvePackUri(skillId, category, passive);
            if (embedded != null)
            {
                // The resolver may return a plain file path, which is also accepted as an absolute
                // Uri.
                return new ImageBrush(new BitmapImage(new Uri(embedded, UriKind.Absolute)))
                {
                    Stretch = Stretch.UniformToFill
                };
            }

            // Tier 2: drawn fallback when no PNG could be found.
            if (passive) return PassiveBrush;
            return SpellAbilityArtwork.IsSpellCategory(category) ? SpellBrush : AbilityBrush;
        }
        catch
        {
            return EmptySlotBrush;
        }
    }

    public object ConvertBack(object? value, Type targetType, object? parameter,
        System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();

    /// <summary>
    /// All glyphs use a 24 by 24 grid. A positive pen thickness draws the figure as an outline, and
    /// zero fills it.
    /// </summary>
    private static Brush MakeFallback(string? background, string foreground, string figure, double penThickness)
    {
        var group = new DrawingGroup();
        if (!string.IsNullOrEmpty(background))
        {
            group.Children.Add(new GeometryDrawing(
                new SolidColorBrush((Color)ColorConverter.ConvertFromString(background)),
                null,
                new RectangleGeometry(new Rect(0, 0, 24, 24), 5, 5)));
        }

        var geo = Geometry.Parse(figure);
        geo.Freeze();
        // An unparsable colour string throws here, during type initialisation, which would break
        // every use of this converter.
        var fill = penThickness > 0 ? null : new SolidColorBrush((Color)ColorConverter.ConvertFromString(foreground));
        var pen = penThickness > 0 ? new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString(foreground)), penThickness) : null;
        group.Children.Add(new GeometryDrawing(fill, pen, geo));

        var brush = new DrawingBrush(group) { Stretch = Stretch.UniformToFill };
        brush.Freeze();
        return brush;
    }

    // Cached fallback brushes. Build once at type load time, freeze.
    private static readonly Brush EmptySlotBrush = MakeFallback(null, "#40506A",
        "M 12,3 L 21,12 L 12,21 L 3,12 Z", 1.6);

    private static readonly Brush SpellBrush = MakeFallback("#101A2E", "#4A90E2",
        "M 12,1 L 14.2,8.8 L 22,7 L 16.2,12 L 22,17 L 14.2,15.2 L 12,23 L 9.8,15.2 L 2,17 L 7.8,12 L 2,7 L 9.8,8.8 Z", 0);

    private static readonly Brush AbilityBrush = MakeFallback("#16213A", "#C3CCDD",
        "M 12,2 L 14,6 L 14,14.5 L 10,14.5 L 10,6 Z M 6.5,14.5 L 17.5,14.5 L 17.5,16.5 L 6.5,16.5 Z M 11,16.5 L 13,16.5 L 13,22 L 11,22 Z", 0);

    private static readonly Brush PassiveBrush = MakeFallback("#141A26", "#6E7A90",
        "M 12,3 C 8,3 5,6 5,10 C 5,13 7,15 9,16.5 L 9,19 L 15,19 L 15,16.5 C 17,15 19,13 19,10 C 19,6 16,3 12,3 Z M 10,21 L 14,21 L 14,22.5 L 10,22.5 Z", 0);
}

using System;
using System.Windows.Data;

namespace Portal.UI;

/// <summary>
/// Multi-value converter for button Enabled state. Combines cooldown, resource
/// cost, ward, focus and world presence into a single boolean.
///
/// Inputs (in order):
///   [0] On cooldown (bool) — true means button disabled
///   [1] Skill.Type (string) — "mana" or "stamina"
///   [2] Skill cost (int)
///   [3] Current mana (int)
///   [4] Current stamina (int)
///   [5] Warded (bool) — true disables the button
///   [6] EverFocused (bool) — false disables the button
///   [7] CharacterInWorld (bool) — false disables the button
/// </summary>
public class SkillUsableConverter : IMultiValueConverter
{
    public object? Convert(object[] values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            // Fewer than eight bound values means the binding is incomplete, so the button stays
            // disabled.
            if (values == null || values.Length < 8) return false;

            // A missing or non-bool value here counts as not on cooldown, and the same default
            // applies to the ward flag.
            bool failCD = values[0] as bool? ?? false;
            var skillType = values[1] as string;
            int cost = 0;
            if (values[2] is int t2) cost = t2;
            else if (values[2] is long l2) cost = (int)l2;
            int mana = 0;
            if (values[3] is int t3) mana = t3;
            else if (values[3] is long l3) mana = (int)l3;
            int stamina = 0;
            if (values[4] is int t4) stamina = t4;
            else if (values[4] is long l4) stamina = (int)l4;
            bool failWard = values[5] as bool? ?? false;
            // Unlike cooldown and ward, a missing focus or in-world value defaults to true, so an
            // unbound flag does not block casting.
            bool everFocused = values[6] as bool? ?? true;
            bool inWorld = values[7] as bool? ?? true;

            // Not yet focused or character out of world disables all casting.
            if (!everFocused || !inWorld)
                return false;

            // Ward blocks the whole action bar.
            if (failWard)
                return false;

            // On cooldown: disabled.
            if (failCD)
                return false;

            // Resource check: if skill consumes resource, verify available.
            if (string.IsNullOrEmpty(skillType))
                return true;

            // A cost of 0 always passes. Type names other than "mana" and "stamina" carry no
            // resource check.
            return skillType.ToLowerInvariant() switch
            {
                "mana" => mana >= cost,
                "stamina" => stamina >= cost,
                _ => true
            };
        }
        catch
        {
            // Any unexpected failure leaves the button disabled.
            return false;
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

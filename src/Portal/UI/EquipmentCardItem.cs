/*
 * Holds the read-only display data for one equipped item card, where each optional field may be
 * absent; HasStats reports whether any stat is present.
 */
namespace Portal.UI;

/// <summary>A single equipped item card for the Abilities page paper-doll.</summary>
public sealed class EquipmentCardItem
{
    public string Name { get; init; } = string.Empty;
    public string? Slot { get; init; }
    public string? Category { get; init; }
    public string? Description { get; init; }
    public string? DamageType { get; init; }
    /// <summary>
    /// A stat of 0 is still present and counts toward HasStats; only null means absent.
    /// </summary>
    public int? BaseDamage { get; init; }
    public int? DamageMin { get; init; }
    public int? DamageMax { get; init; }
    public int? ArmorClass { get; init; }
    public int? Level { get; init; }
    public int? Strength { get; init; }
    public int? Speed { get; init; }
    public int? Encumbrance { get; init; }

    /// <summary>
    /// Checks only the nine stat fields, so an item with just a name, slot, category or description
    /// gives false.
    /// </summary>
    public bool HasStats =>
        DamageType is not null || BaseDamage is not null ||
        DamageMin is not null || DamageMax is not null ||
        ArmorClass is not null || Level is not null ||
        Strength is not null || Speed is not null || Encumbrance is not null;
}

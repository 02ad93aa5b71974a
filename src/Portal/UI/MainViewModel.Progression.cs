using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Portal.Protocol;
using Portal.State;

namespace Portal.UI;

/// <summary>
/// A row in the level-up stat-allocation card. Wraps a shared
/// <see cref="AllocatableStatViewModel"/> and adds the transient
/// state the card needs: the client-only Pending preview and the
/// increment gating.
/// </summary>
public sealed class StatAllocationRowViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Pending is only announced through its own setter, so Resulting updates when Pending changes;
    /// a change to Stat.Value alone raises nothing from this row.
    /// </summary>
    private int _pending;       // client-only preview added so far (not committed)
    private bool _canIncrement; // exposed so the view can Bind the +

    internal StatAllocationRowViewModel(AllocatableStatViewModel stat)
    {
        Stat = stat;
    }

    public AllocatableStatViewModel Stat { get; }
    public string StatId => Stat.StatId;
    public string Name => Stat.Name;
    // Live read-through to the shared model.
    public int Value => Stat.Value;
    public int Cap => Stat.Cap;
    public bool IsCapped => Stat.IsCapped;
    /// <summary>
    /// HasPending, Resulting and CanDecrement all derive from _pending, so the setter re-announces
    /// each. For example, Value 12 with Pending 3 gives Resulting 15.
    /// </summary>
    public int Pending
    {
        get => _pending;
        internal set
        {
            if (_pending == value) return;
            _pending = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(HasPending));
            OnPropertyChanged(nameof(Resulting));
            OnPropertyChanged(nameof(CanDecrement));
        }
    }
    public bool HasPending => _pending > 0;
    public int Resulting => Stat.Value + _pending;
    public bool CanDecrement => _pending > 0;
    /// <summary>
    /// Nothing in this row computes CanIncrement; whoever owns the rows must set it.
    /// </summary>
    public bool CanIncrement
    {
        get => _canIncrement;
        internal set
        {
            if (_canIncrement == value) return;
            _canIncrement = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

/// <summary>
/// One Combat Actions (combat HUD) slot: a stable hotkey position the player
/// types ("slot 04"), holding a skill or empty. Slot contents are a visual/convenience
/// shortcut only — they map the index to a skill/spell and carry no server meaning.
/// </summary>
public sealed class CombatSlot : INotifyPropertyChanged
{
    // Deterministic pool of placeholder names shown for empty slots.
    private static readonly string[] PlaceholderNames =
    [
        "Attack", "Defend", "Kick", "Bash", "Disarm", "Rescue",
        "Flee", "Backstab", "Sneak", "Hide", "Search", "Track",
        "Bash2", "Kick2", "Strike", "Guard", "Parry", "Charge"
    ];

    private SkillRecord? _slottedSkill;

    public CombatSlot(int index)
    {
        Index = index;
        // The slot number is 1-based and padded to at least two digits: index 3 gives
        // "CombatSlot04", and index 99 gives "CombatSlot100".
        SlotId = $"CombatSlot{index + 1:00}";
        DisplayName = $"Slot {index + 1}";
        // The name cycles through all 18 placeholders, so index 20 gives "Kick". A negative index
        // makes % negative and the array access throws.
        PlaceholderName = PlaceholderNames[index % PlaceholderNames.Length];
        // The brush key cycles through only the first six names, so index 7 gives "IconDefend".
        PlaceholderBrushKey = "Icon" + PlaceholderNames[index % 6];
    }

    public int Index { get; }
    public string SlotId { get; }
    public string DisplayName { get; }
    public string PlaceholderName { get; }
    public string PlaceholderBrushKey { get; }

    public SkillRecord? SlottedSkill
    {
        get => _slottedSkill;
        private set
        {
            // This compares references, so assigning a different but equal record still raises
            // notifications, while reassigning the same instance does nothing.
            if (ReferenceEquals(_slottedSkill, value)) return;
            _slottedSkill = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsEmpty));
            OnPropertyChanged(nameof(HasSkill));
        }
    }

    public bool IsEmpty => _slottedSkill is null;
    public bool HasSkill => _slottedSkill is not null;

    public void SetSkill(SkillRecord skill) => SlottedSkill = skill;

    public void Clear() => SlottedSkill = null;

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

/// <summary>
/// A memorized-spell quickslot (F1–F5). Holds a SPELL the player has chosen to
/// memorize from their spellbook. Empty slot = unassigned.
/// </summary>
public sealed class MemorizedSpellSlot : INotifyPropertyChanged
{
    private SkillRecord? _skill;

    public MemorizedSpellSlot(int index)
    {
        // Out-of-range indices are folded into 0..4, so index 7 becomes F5 and can share a key
        // label with another slot.
        Index = System.Math.Clamp(index, 0, 4);
    }

    /// <summary>0-based slot index.</summary>
    public int Index { get; }
    /// <summary>Keycap label, e.g. "F1".</summary>
    public string KeyLabel => $"F{Index + 1}";

    public SkillRecord? Skill
    {
        get => _skill;
        private set
        {
            if (ReferenceEquals(_skill, value)) return;
            _skill = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(HasSkill));
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(ToolTipText));
        }
    }

    public bool HasSkill => _skill is not null;
    /// <summary>Memorized spell name, or empty.</summary>
    public string Name => _skill?.Name ?? string.Empty;
    public string ToolTipText => _skill is null
        ? $"{KeyLabel}: empty — assign a spell from the Spells & Abilities page"
        : $"{_skill.Name} ({KeyLabel}) — click to cast, right-click to forget";

    public void SetSkill(SkillRecord skill) => Skill = skill;
    public void Clear() => Skill = null;

    /// <summary>Raises change notifications for all displayed properties.</summary>
    public void Refresh()
    {
        OnPropertyChanged(nameof(Skill));
        OnPropertyChanged(nameof(HasSkill));
        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(ToolTipText));
        OnPropertyChanged(nameof(KeyLabel));
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
/// <summary>
/// An entry in the skill list for Combat Actions. ActionLabel follows IsSlotted, which the owner
/// sets when slots change.
/// </summary>
public sealed class ArsenalItem : INotifyPropertyChanged
{
    private bool _isSlotted;

    public ArsenalItem(SkillRecord skill, bool isSlotted)
    {
        Skill = skill;
        _isSlotted = isSlotted;
    }

    public SkillRecord Skill { get; }
    public string SkillId => Skill.SkillId;
    public string Name => Skill.Name;

    public bool IsSlotted
    {
        get => _isSlotted;
        set
        {
            if (_isSlotted == value) return;
            _isSlotted = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(ActionLabel));
        }
    }

    public string ActionLabel => _isSlotted
        ? "Slotted ✓ — click to remove"
        : "Click to add to Combat Actions";

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

/// <summary>
/// One chip in the spellbook category filter rail: an "All" / "Spells" /
/// "Abilities" tile or a category bucket.
/// </summary>
public sealed class SpellbookCategoryItem : INotifyPropertyChanged
{
    private bool _isSelected;

    /// <summary>
    /// Count is fixed when the chip is built, so refreshed counts need new chips.
    /// </summary>
    public SpellbookCategoryItem(string key, string label, int count)
    {
        Key = key;
        Label = label;
        Count = count;
    }

    /// <summary>Stable filter key: "all", "spells", "abilities", or "cat:&lt;raw&gt;".</summary>
    public string Key { get; }
    /// <summary>Display label (the title-cased category, or "All"/"Spells"/"Abilities").</summary>
    public string Label { get; }
    /// <summary>How many known spells/abilities match this chip.</summary>
    public int Count { get; }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected == value) return;
            _isSelected = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Title-cases a raw snake_case category for display: "physical_cleric" →
    /// "Physical Cleric". Empty/whitespace → "Other".
    /// </summary>
    public static string DisplayLabel(string? category)
    {
        if (string.IsNullOrWhiteSpace(category))
            return "Other";

        // Splitting with RemoveEmptyEntries and TrimEntries leaves only non-empty words, so
        // words[i][0] cannot fail. For example, "  FIRE__bolt " becomes "Fire Bolt".
        var words = category.Trim().Replace('_', ' ')
            .ToLowerInvariant()
            .Split(' ', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries);
        for (var i = 0; i < words.Length; i++)
            words[i] = char.ToUpperInvariant(words[i][0]) + words[i][1..];
        return string.Join(' ', words);
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

/// <summary>
/// A row in the Spellbook panel. It captures the SkillRecord fields the panel
/// renders plus a back-reference to the owning ViewModel so the "in quick bar"
/// and memorized state can reflect the current slot map without duplicating it.
/// </summary>
public sealed class SpellbookItem : INotifyPropertyChanged
{
    private readonly MainViewModel _owner;

    public SpellbookItem(MainViewModel owner, SkillRecord skill)
    {
        _owner = owner;
        Skill = skill;
    }

    public SkillRecord Skill { get; }
    public string SkillId => Skill.SkillId;
    public string Name => Skill.Name;
    public string Description => Skill.Description;

    /// <summary>
    /// True when the skill's category is a spell category, as decided by
    /// <c>SpellAbilityArtwork.IsSpellCategory</c>.
    /// </summary>
    public bool IsSpell => SpellAbilityArtwork.IsSpellCategory(Skill.Category);

    /// <summary>Section heading for rows of this kind: "Spells" or "Abilities".</summary>
    public string Section => IsSpell ? "Spells" : "Abilities";

    /// <summary>Sort rank: Spells rank 0 above Abilities rank 1.</summary>
    public int SectionOrder => IsSpell ? 0 : 1;

    /// <summary>Display-only badge: "Spell", or the title-cased category.</summary>
    public string CategoryLabel => IsSpell
        ? "Spell"
        : SpellbookCategoryItem.DisplayLabel(Skill.Category);

    public bool IsPassive => Skill.IsPassive;

    /// <summary>False for passive skills, which cannot be used from combat keys.</summary>
    public bool IsCombatEligible => !Skill.IsPassive;

    /// <summary>Cooldown state as reported in the skill record.</summary>
    public bool IsOnCooldown => Skill.IsOnCooldown;

    public bool CanUse => IsCombatEligible && !IsOnCooldown;

    /// <summary>
    /// Amount 5 with "mana" gives "5 mana". Amount 0 shows just "mana". A blank cost type gives "No
    /// cost", even when the amount is above zero.
    /// </summary>
    public string CostDisplay => Skill.CostAmount > 0 && !string.IsNullOrWhiteSpace(Skill.CostType)
        ? $"{Skill.CostAmount} {Skill.CostType}"
        : (string.IsNullOrWhiteSpace(Skill.CostType) ? "No cost" : Skill.CostType!);

    /// <summary>
    /// Matching ignores case, so "MANA" gives "Mana cost"; a null or any other type falls back to
    /// "Resource cost".
    /// </summary>
    public string CostHeading => string.Equals(Skill.CostType, "mana", System.StringComparison.OrdinalIgnoreCase)
        ? "Mana cost"
        : (string.Equals(Skill.CostType, "stamina", System.StringComparison.OrdinalIgnoreCase)
            ? "Stamina cost"
            : "Resource cost");

    /// <summary>
    /// Being on cooldown takes precedence. Otherwise, 0 or fewer seconds shows "None reported".
    /// </summary>
    public string CooldownDisplay => Skill.IsOnCooldown
        ? $"On cooldown ({Skill.RemainingCooldownSeconds}s left)"
        : (Skill.CooldownSeconds > 0 ? $"{Skill.CooldownSeconds}s" : "None reported");

    /// <summary>
    /// TargetEnemy wins over TargetRequired when both are set.
    /// </summary>
    public string TargetDisplay => Skill.TargetEnemy
        ? "Enemy target required"
        : (Skill.TargetRequired ? "Target required" : "No target required");

    /// <summary>True when this skill currently holds any Combat Actions slot (reflects ownership without duplicating state).</summary>
    public bool IsInQuickBar => _owner.IsSkillSlotted(Skill.SkillId);

    /// <summary>Memorized F-key, or empty when not memorized.</summary>
    public string MemorizedKeyLabel => _owner.MemorizedKeyLabelFor(Skill.SkillId);

    /// <summary>
    /// This depends on the owner returning an empty label for a skill that isn't memorized.
    /// </summary>
    public bool IsMemorized => MemorizedKeyLabel.Length > 0;

    public string QuickBarLabel => IsInQuickBar
        ? "In Combat Actions quick bar (click to remove)"
        : "Add to Combat Actions quick bar";

    public string UseButtonLabel => IsSpell ? "Cast Spell" : "Use Ability";

    /// <summary>
    /// One predicate for both filter axes. <paramref name="categoryFilter"/> is
    /// "all", "spells", "abilities", or "cat:&lt;raw storage category&gt;".
    /// <paramref name="search"/> is trimmed and matched case-insensitively
    /// against Name, SkillId, and Description.
    /// </summary>
    public bool IsVisibleInFilter(string categoryFilter, string search)
    {
        // "all" and any unrecognised key reach the default and match. For "cat:", the text after
        // the 4-character prefix is compared to the raw category ignoring case, so
        // "cat:Fire_Magic" matches "fire_magic".
        var kindMatches = categoryFilter switch
        {
            "spells" => IsSpell,
            "abilities" => !IsSpell,
            // Any other value that is not a category key matches everything.
            var categoryKey when categoryKey.StartsWith("cat:", System.StringComparison.Ordinal) =>
                string.Equals(Skill.Category, categoryKey.Substring(4), System.StringComparison.OrdinalIgnoreCase),
            _ => true
        };
        // When the kind doesn't match, the search text is never examined.
        if (!kindMatches) return false;

        // A search that is empty or only whitespace keeps every row of the matching kind.
        search = search.Trim();
        if (search.Length == 0) return true;

        return Name.Contains(search, System.StringComparison.OrdinalIgnoreCase)
            || SkillId.Contains(search, System.StringComparison.OrdinalIgnoreCase)
            || Description.Contains(search, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Re-evaluates the slot-dependent properties after a slot change.</summary>
    public void RefreshAvailability()
    {
        // The slot-dependent properties read the owner's state on each access, so bindings only
        // update when these names are raised. Call this after every slot or memorization change.
        OnPropertyChanged(nameof(IsInQuickBar));
        OnPropertyChanged(nameof(QuickBarLabel));
        OnPropertyChanged(nameof(MemorizedKeyLabel));
        OnPropertyChanged(nameof(IsMemorized));
        OnPropertyChanged(nameof(IsOnCooldown));
        OnPropertyChanged(nameof(CanUse));
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

/// <summary>
/// The owner of the progression rows: the Combat Actions slots, the memorised spells, the skill
/// lists built from the skills snapshot.
/// </summary>
public sealed partial class MainViewModel
{
    /// <summary>One slot per placeholder name.</summary>
    public const int CombatSlotCount = 18;
    /// <summary>F1 to F5.</summary>
    public const int MemorizedSpellCount = 5;

    public ObservableCollection<CombatSlot> CombatSlots { get; }
    public ObservableCollection<MemorizedSpellSlot> MemorizedSpells { get; }
    /// <summary>The skills that can go into a Combat Actions slot (passives cannot).</summary>
    public ObservableCollection<ArsenalItem> Arsenal { get; } = new();
    public ObservableCollection<SpellbookItem> Spellbook { get; } = new();
    public ObservableCollection<SpellbookCategoryItem> SpellbookCategories { get; } = new();

    public bool IsSkillSlotted(string skillId) => CombatSlots.Any(s => s.SlottedSkill?.SkillId == skillId);

    /// <summary>The F-key the skill is memorised under, or empty.</summary>
    public string MemorizedKeyLabelFor(string skillId) =>
        MemorizedSpells.FirstOrDefault(s => s.Skill?.SkillId == skillId)?.KeyLabel ?? string.Empty;

    /// <summary>
    /// Rebuilds the skill lists and the category chips. A slotted or memorised skill takes its new
    /// record; one the character no longer knows leaves its slot.
    /// </summary>
    public void ReplaceSkills(IReadOnlyList<SkillRecord>? skills)
    {
        var known = new Dictionary<string, SkillRecord>();
        foreach (var skill in skills ?? [])
            known.TryAdd(skill.SkillId, skill);

        foreach (var slot in CombatSlots.Where(s => s.SlottedSkill is not null))
        {
            if (known.TryGetValue(slot.SlottedSkill!.SkillId, out var current) && !current.IsPassive) slot.SetSkill(current);
            else slot.Clear();
        }
        foreach (var slot in MemorizedSpells.Where(s => s.Skill is not null))
        {
            if (known.TryGetValue(slot.Skill!.SkillId, out var current)) slot.SetSkill(current);
            else slot.Clear();
        }

        Arsenal.Clear();
        Spellbook.Clear();
        foreach (var skill in known.Values)
        {
            if (!skill.IsPassive)
                Arsenal.Add(new ArsenalItem(skill, IsSkillSlotted(skill.SkillId)));
            Spellbook.Add(new SpellbookItem(this, skill));
        }

        SpellbookCategories.Clear();
        SpellbookCategories.Add(new SpellbookCategoryItem("all", "All", Spellbook.Count));
        SpellbookCategories.Add(new SpellbookCategoryItem("spells", "Spells", Spellbook.Count(i => i.IsSpell)));
        SpellbookCategories.Add(new SpellbookCategoryItem("abilities", "Abilities", Spellbook.Count(i => !i.IsSpell)));
        foreach (var bucket in Spellbook.Where(i => !i.IsSpell && !string.IsNullOrWhiteSpace(i.Skill.Category))
                     .GroupBy(i => i.Skill.Category!, System.StringComparer.OrdinalIgnoreCase))
            SpellbookCategories.Add(new SpellbookCategoryItem("cat:" + bucket.Key, SpellbookCategoryItem.DisplayLabel(bucket.Key), bucket.Count()));
    }
}

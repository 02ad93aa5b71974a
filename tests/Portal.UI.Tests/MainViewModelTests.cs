/*
 * Checks how MainViewModel rebuilds its skill rows when a full skills list replaces the old one.
 * Quick-bar and memorised-spell slots keep only skills that are still present.
 */
using Portal.Protocol;

namespace Portal.UI.Tests;

public class MainViewModelTests
{
    /// <summary>
    /// Only the id, category and passive flag vary; name and text are derived from the id.
    /// </summary>
    private static SkillRecord Skill(string id, string? category, bool passive = false) =>
        new(id, id + " name", id + " text", category, passive, "mana", 5, 0, 0, false, false);

    [Fact]
    public void SkillsSnapshotRebuildsTheRowsAndKeepsTheSlotsOfKnownSkills()
    {
        var vm = new MainViewModel();
        SkillRecord fireball = Skill("fireball", "spell"), bash = Skill("bash", "physical_warrior"), dodge = Skill("dodge", "defense", passive: true);
        vm.CombatSlots[0].SetSkill(bash);
        vm.MemorizedSpells[0].SetSkill(fireball);
        vm.ReplaceSkills([fireball, bash, dodge]);

        // The passive skill "dodge" is left out of the arsenal, and the rest keep their input
        // order.
        Assert.Equal(new[] { "fireball", "bash" }, vm.Arsenal.Select(a => a.SkillId));
        // Here "abilities" counts the two non-spell skills. Each non-spell category also gets its
        // own "cat:" entry, with snake_case shown as title words.
        Assert.Equal(new[] { ("all", 3), ("spells", 1), ("abilities", 2), ("cat:physical_warrior", 1), ("cat:defense", 1) },
            vm.SpellbookCategories.Select(c => (c.Key, c.Count)));
        Assert.Equal("Physical Warrior", vm.SpellbookCategories[3].Label);
        var bashRow = vm.Spellbook.Single(i => i.SkillId == "bash");
        Assert.True(vm.Arsenal[1].IsSlotted && bashRow.IsInQuickBar && !bashRow.IsMemorized);
        Assert.Equal("F1", vm.Spellbook.Single(i => i.SkillId == "fireball").MemorizedKeyLabel);

        var cooling = fireball with { RemainingCooldownSeconds = 3 };
        // "bash" is absent from the new list, so its combat slot empties. The memorised slot is
        // re-pointed at the new record, picking up its cooldown.
        vm.ReplaceSkills([cooling]);
        Assert.True(vm.CombatSlots.All(s => s.IsEmpty));
        Assert.Same(cooling, vm.MemorizedSpells[0].Skill);
    }
}

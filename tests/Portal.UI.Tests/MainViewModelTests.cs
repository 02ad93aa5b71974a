using System.ComponentModel;
using Portal.Protocol;

namespace Portal.UI.Tests;

public class MainViewModelTests
{
    private static SkillRecord Skill(string id, string? category, bool passive = false) =>
        new(id, id + " name", id + " text", category, passive, "mana", 5, 0, 0, false, false);

    [Fact]
    public void CombatSlotsAndMemorisedSpellsAreOwnedByTheViewModel()
    {
        var vm = new MainViewModel();
        SkillRecord fireball = Skill("fireball", "spell"), bash = Skill("bash", "physical_warrior"), dodge = Skill("dodge", "defense", passive: true);
        vm.ReplaceSkills([fireball, bash, dodge]);

        Assert.Equal(new[] { "fireball", "bash" }, vm.Arsenal.Select(a => a.SkillId));
        Assert.Equal(new[] { ("all", 3), ("spells", 1), ("abilities", 2), ("cat:physical_warrior", 1), ("cat:defense", 1) },
            vm.SpellbookCategories.Select(c => (c.Key, c.Count)));
        Assert.Equal("Physical Warrior", vm.SpellbookCategories[3].Label);

        var bashRow = vm.Spellbook.Single(i => i.SkillId == "bash");
        var raised = new List<string?>();
        bashRow.PropertyChanged += (_, e) => raised.Add(e.PropertyName);
        Assert.False(vm.ToggleCombatSlot(dodge));
        Assert.True(vm.ToggleCombatSlot(bash));
        Assert.Same(bash, vm.CombatSlots[0].SlottedSkill);
        Assert.Equal("CombatSlot01", vm.CombatSlots[0].SlotId);
        Assert.True(vm.IsSkillSlotted("bash") && bashRow.IsInQuickBar && vm.Arsenal[1].IsSlotted);
        Assert.Contains(nameof(SpellbookItem.IsInQuickBar), raised);

        Assert.False(vm.MemorizeSpell(bash));
        Assert.True(vm.MemorizeSpell(fireball));
        Assert.False(vm.MemorizeSpell(fireball));
        Assert.Equal("F1", vm.MemorizedKeyLabelFor("fireball"));
        Assert.True(vm.Spellbook.Single(i => i.SkillId == "fireball").IsMemorized);
        Assert.Equal(string.Empty, vm.MemorizedKeyLabelFor("bash"));

        vm.ReplaceSkills([fireball]);
        Assert.True(vm.CombatSlots.All(s => s.IsEmpty));
        Assert.Equal("F1", vm.MemorizedKeyLabelFor("fireball"));
        vm.ForgetSpell(vm.MemorizedSpells[0]);
        Assert.False(vm.Spellbook.Single().IsMemorized);
        Assert.True(vm.ToggleCombatSlot(fireball) && vm.ToggleCombatSlot(fireball));
        Assert.False(vm.IsSkillSlotted("fireball"));
    }

    [Fact]
    public void StatRowsGateIncrementsByUnspentPointsAndCapsAndFollowTheServer()
    {
        var vm = new MainViewModel();
        vm.Character.ApplyStats(new CharacterStatsPayload("Ann", 5, 0, 2,
            [new CharacterStatRecord("str", "Strength", 10, 12), new CharacterStatRecord("dex", "Dexterity", 12, 12)]));
        StatAllocationRowViewModel str = vm.StatAllocationRows[0], dex = vm.StatAllocationRows[1];
        Assert.True(str.CanIncrement);
        Assert.False(dex.CanIncrement);

        vm.IncrementStat(str);
        vm.IncrementStat(dex);
        vm.IncrementStat(str);
        Assert.Equal((2, 12, 0, false), (str.Pending, str.Resulting, vm.AvailableStatPoints, str.CanIncrement));
        vm.IncrementStat(str);
        Assert.Equal(2, str.Pending);
        Assert.Equal(new[] { new StatAllocationEntry("str", 2) }, vm.PendingStatAllocations());

        vm.DecrementStat(str);
        Assert.Equal((1, true, 1), (str.Pending, str.CanIncrement, vm.AvailableStatPoints));

        vm.Character.ApplyStats(new CharacterStatsPayload("Ann", 5, 0, 1,
            [new CharacterStatRecord("str", "Strength", 11, 12), new CharacterStatRecord("dex", "Dexterity", 12, 12)]));
        Assert.Same(str, vm.StatAllocationRows[0]);
        Assert.Equal((11, 0, true), (str.Value, str.Pending, str.CanIncrement));
        Assert.Empty(vm.PendingStatAllocations());
    }
}

using Portal.Protocol;

namespace Portal.State;

/// <summary>
/// The selected combat target as the target window shows it. GameEventService updates it from
/// target updates and combat results.
/// </summary>
public sealed class TargetStats : ObservableState
{
    private string? _targetId;
    private string _name = string.Empty;
    private int _level;
    private int _hp;
    private int _maxHp;
    private bool _isDead;

    public string? TargetId { get => _targetId; private set { if (Set(ref _targetId, value)) OnPropertyChanged(nameof(HasTarget)); } }
    public bool HasTarget => !string.IsNullOrEmpty(_targetId);
    public string Name { get => _name; private set => Set(ref _name, value); }
    public int Level { get => _level; private set => Set(ref _level, value); }
    public int Hp { get => _hp; private set => Set(ref _hp, value); }
    public int MaxHp { get => _maxHp; private set => Set(ref _maxHp, value); }
    public bool IsDead { get => _isDead; private set => Set(ref _isDead, value); }

    /// <summary>A null record clears the target.</summary>
    public void Apply(TargetRecord? target)
    {
        Name = target?.Name ?? string.Empty;
        Level = target?.Level ?? 0;
        Hp = target?.Hp ?? 0;
        MaxHp = target?.MaxHp ?? 0;
        IsDead = target is not null && target.Hp <= 0;
        TargetId = target?.TargetId;
    }

    /// <summary>
    /// Only a result about the current target changes it; the health it reports is kept and a
    /// kill marks the target dead.
    /// </summary>
    public void ApplyCombatResult(CombatResultPayload result)
    {
        if (!result.Valid || string.IsNullOrEmpty(result.TargetId) || result.TargetId != _targetId)
        {
            return;
        }

        Hp = result.TargetHp;
        MaxHp = result.TargetMaxHp;
        IsDead = result.TargetKilled || result.TargetHp <= 0;
    }
}

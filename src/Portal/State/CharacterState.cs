/*
 * Holds the character's values as properties whose private setters all go through the base class's
 * Set. Two sources feed it without overlap: ApplyCommandPrompt sets readiness, state and vitals,
 * and ApplyStats sets name, level, experience, points and the stat list; neither touches the
 * other's fields.
 */
using System.Collections.Generic;
using Portal.Protocol;

namespace Portal.State;

/// <summary>
/// The player's character: vitals from each command prompt, and level, points and stats from the
/// server's character snapshots.
/// </summary>
public sealed class CharacterState : ObservableState
{
    private bool _commandReady;
    /// <summary>
    /// Empty rather than null, and ApplyCommandPrompt keeps it so by mapping a null state to empty.
    /// </summary>
    private string _state = string.Empty;
    /// <summary>
    /// Starts true so a fresh state does not show the character as dead before the first prompt
    /// arrives.
    /// </summary>
    private bool _isAlive = true;
    private int _hp;
    private int _maxHp;
    private int _mana;
    private int _maxMana;
    private int _stamina;
    private int _maxStamina;
    private bool _inCombat;
    private string _name = string.Empty;
    private int _level;
    private long _experience;
    private int _unspentPoints;
    private IReadOnlyList<CharacterStatRecord> _stats = [];

    /// <summary>
    /// Setters are private, so from outside only the two apply methods change these values.
    /// </summary>
    public bool CommandReady { get => _commandReady; private set => Set(ref _commandReady, value); }
    public string State { get => _state; private set => Set(ref _state, value); }
    public bool IsAlive { get => _isAlive; private set => Set(ref _isAlive, value); }
    public int Hp { get => _hp; private set => Set(ref _hp, value); }
    public int MaxHp { get => _maxHp; private set => Set(ref _maxHp, value); }
    public int Mana { get => _mana; private set => Set(ref _mana, value); }
    public int MaxMana { get => _maxMana; private set => Set(ref _maxMana, value); }
    public int Stamina { get => _stamina; private set => Set(ref _stamina, value); }
    public int MaxStamina { get => _maxStamina; private set => Set(ref _maxStamina, value); }
    public bool InCombat { get => _inCombat; private set => Set(ref _inCombat, value); }
    public string Name { get => _name; private set => Set(ref _name, value); }
    public int Level { get => _level; private set => Set(ref _level, value); }
    public long Experience { get => _experience; private set => Set(ref _experience, value); }
    public int UnspentPoints { get => _unspentPoints; private set => Set(ref _unspentPoints, value); }
    public IReadOnlyList<CharacterStatRecord> Stats { get => _stats; private set => Set(ref _stats, value); }

    /// <summary>
    /// Every vital is overwritten on each call, with nothing kept from an earlier prompt; a null
    /// state becomes an empty string.
    /// </summary>
    public void ApplyCommandPrompt(
        bool commandReady, string? state, bool isAlive,
        int hp, int maxHp, int mana, int maxMana,
        int stamina, int maxStamina, bool inCombat)
    {
        CommandReady = commandReady;
        State = state ?? string.Empty;
        IsAlive = isAlive;
        Hp = hp;
        MaxHp = maxHp;
        Mana = mana;
        MaxMana = maxMana;
        Stamina = stamina;
        MaxStamina = maxStamina;
        InCombat = inCombat;
    }

    /// <summary>
    /// Replaces the whole stat list each time; a null list becomes empty and a null name an empty
    /// string, while the numbers are copied as sent.
    /// </summary>
    public void ApplyStats(CharacterStatsPayload payload)
    {
        Name = payload.Name ?? string.Empty;
        Level = payload.Level;
        Experience = payload.Experience;
        UnspentPoints = payload.UnspentPoints;
        Stats = payload.Stats ?? [];
    }
}

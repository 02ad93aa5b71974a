/*
 * Builds a fixed, read-only catalogue of audio cues and a second map from game event ids to cue
 * keys, then answers lookups by either key. The constructor is the only writer: it runs one
 * registration method per category, and each method calls BuildCue to turn a compact argument list
 * into an AudioCue and hands it to Register. Register fills both dictionaries, so every event id
 * points at a cue key that is already stored. After construction, TryGetCue, TryResolveEvent,
 * Count and AllCues only read that shared state. A duplicate cue key anywhere stops construction
 * with an exception.
 */
using System;
using System.Collections.Generic;

namespace Portal.UI.Audio;

/// <summary>
/// Canonical cue keys and file names, registered by category: Combat first, Background Music last.
/// </summary>
public sealed class AudioEventRegistry
{
    /// <summary>
    /// Cue key to cue, compared with OrdinalIgnoreCase, so "Combat-Begin" and "combat-begin" are
    /// the same key. Because of this, Register's duplicate check also rejects two keys that differ
    /// only in letter case.
    /// </summary>
    private readonly Dictionary<string, AudioCue> _cues = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Event id to cue key, also case-insensitive. Event ids and cue keys don't always mirror each
    /// other: "damage.critical-damage" maps to "damage-critical". The values here are always keys
    /// that Register has just stored in _cues.
    /// </summary>
    private readonly Dictionary<string, string> _eventToCue = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Every cue is registered here and nowhere else, because Register is private and is called
    /// only from the category methods below. If any call throws, the exception leaves the
    /// constructor, so no half-filled registry is handed out.
    /// </summary>
    public AudioEventRegistry()
    {
        // The call order matters in two ways. If two categories registered the same cue key, the
        // later call is the one that throws. If they shared an event id, the later mapping would
        // silently replace the earlier one.
        RegisterCombat();
        RegisterMagicAndAbilities();
        RegisterWeather();
        RegisterAmbience();
        RegisterExploration();
        RegisterInventory();
        RegisterQuests();
        RegisterSocials();
        RegisterCommunication();
        RegisterInterface();
        RegisterSystem();
        RegisterMusic();
    }

    /// <summary>
    /// Counts stored cues, not event ids. The two counts can differ, because an empty event id adds
    /// a cue with no event mapping, and a reused event id replaces an earlier mapping.
    /// </summary>
    public int Count => _cues.Count;

    /// <summary>
    /// A direct lookup by cue key, in any letter case. Passing a null key makes Dictionary throw
    /// ArgumentNullException instead of returning false. On a miss, cue is left as the type's
    /// default value.
    /// </summary>
    public bool TryGetCue(string cueKey, out AudioCue cue) => _cues.TryGetValue(cueKey, out cue!);

    /// <summary>
    /// Resolves in two steps: event id to cue key through _eventToCue, then cue key to cue through
    /// _cues. For example, "DAMAGE.critical-damage" matches "damage.critical-damage" despite the
    /// case, gives "damage-critical", and returns the cue whose file is
    /// Combat/combat-critical-damage.wav.
    /// </summary>
    public bool TryResolveEvent(string eventId, out AudioCue cue)
    {
        // An out parameter must be assigned on every path, including the early return below. This
        // line gives it a value before the first lookup can fail.
        cue = null!;
        // An unknown event id returns false here without touching _cues. A null event id throws
        // ArgumentNullException from Dictionary rather than returning false.
        if (!_eventToCue.TryGetValue(eventId, out var cueKey))
            return false;
        // Register only writes a key into _eventToCue after storing the cue under that key, so
        // this second lookup is expected to succeed once the first has.
        return _cues.TryGetValue(cueKey, out cue!);
    }

    /// <summary>
    /// Exposes the live value view of _cues, with no copy. Nothing writes to _cues after
    /// construction, so the contents stay fixed, but Dictionary does not promise any enumeration
    /// order.
    /// </summary>
    public IEnumerable<AudioCue> AllCues => _cues.Values;

    /// <summary>
    /// Stores the cue first and the event mapping second, so a failed duplicate check leaves both
    /// maps untouched. A null or empty eventId registers the cue with no event mapping. A repeated
    /// non-empty eventId overwrites its earlier mapping without any error.
    /// </summary>
    private void Register(string eventId, AudioCue cue)
    {
        // This is the only duplicate guard, and it checks cue keys, not event ids or file paths. A
        // null CueKey would make ContainsKey throw ArgumentNullException before any error message
        // is built.
        if (_cues.ContainsKey(cue.CueKey))
            throw new InvalidOperationException($"Duplicate cue key: {cue.CueKey}");
        // Using the indexer instead of Add is harmless here, since the check above already proved
        // the key is absent.
        _cues[cue.CueKey] = cue;
        // IsNullOrEmpty treats both null and "" as "no event", so neither can ever be looked up
        // through TryResolveEvent.
        if (!string.IsNullOrEmpty(eventId))
            _eventToCue[eventId] = cue.CueKey;
    }

    /// <summary>
    /// Passes its arguments to the AudioCue constructor by position. The playback mode is reduced
    /// to a bool that is true only for ContinuousLoop, so OneShot, or any other mode value, becomes
    /// false. The four literals 1d, false, false and true are the same for every cue and can't be
    /// changed through this helper. Status defaults to WaitingForKeystone unless a caller passes
    /// another value. For example, weather-storm with ContinuousLoop gets a loop flag of true,
    /// while combat-begin with OneShot gets false.
    /// </summary>
    private static AudioCue BuildCue(string cueKey, string displayName, AudioCategory category, string relativePath, AudioCuePlaybackMode mode, int priority, double cooldownSeconds, int maxConcurrent, ImplementationStatus status = ImplementationStatus.WaitingForKeystone) =>
        new(
            cueKey,
            displayName,
            category,
            relativePath,
            mode == AudioCuePlaybackMode.ContinuousLoop,
            priority,
            cooldownSeconds,
            maxConcurrent,
            1d,
            false,
            false,
            true,
            status);

    /// <summary>
    /// Registers combat cues in groups: encounter flow, weapons, hit outcomes, damage types, deaths
    /// and status effects. Almost all are one-shots with no cooldown and -1 for maxConcurrent. The
    /// weapon swings, hit and miss, and damage over time are the exceptions, with short cooldowns.
    /// </summary>
    private void RegisterCombat()
    {
        // Every cue in this method shares this category, so moving a line into another Register
        // method also changes its category.
        var cat = AudioCategory.Combat;

        // The arguments after the path are mode, priority, cooldown in seconds and maxConcurrent.
        // Here that is OneShot, 70, 0 and -1. The -1 is passed through unchanged to the cue.
        Register("combat.begin", BuildCue("combat-begin", "Combat encounter begins", cat, "Combat/combat-begin.wav", AudioCuePlaybackMode.OneShot, 70, 0, -1));
        Register("combat.enter", BuildCue("combat-enter", "Player enters combat", cat, "Combat/combat-enter.wav", AudioCuePlaybackMode.OneShot, 65, 0, -1));
        Register("combat.end", BuildCue("combat-end", "Combat ends", cat, "Combat/combat-end.wav", AudioCuePlaybackMode.OneShot, 75, 0, -1));
        Register("combat.victory", BuildCue("combat-victory", "Combat victory", cat, "Combat/combat-victory.wav", AudioCuePlaybackMode.OneShot, 85, 0, -1));
        Register("combat.defeat", BuildCue("combat-defeat", "Combat defeat", cat, "Combat/combat-defeat.wav", AudioCuePlaybackMode.OneShot, 90, 0, -1));
        Register("combat.escape", BuildCue("combat-escape", "Escape from combat", cat, "Combat/combat-escape.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1));
        Register("combat.enemy-flees", BuildCue("combat-enemy-flees", "Enemy flees", cat, "Combat/combat-enemy-flees.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));
        Register("combat.boss-begin", BuildCue("combat-boss-begin", "Boss encounter begins", cat, "Combat/combat-boss-begin.wav", AudioCuePlaybackMode.OneShot, 95, 0, -1));
        Register("combat.boss-phase", BuildCue("combat-boss-phase", "Boss phase change", cat, "Combat/combat-boss-phase.wav", AudioCuePlaybackMode.OneShot, 85, 0, -1));

        // The file path doesn't have to follow the cue key. weapon-sword-swing plays
        // Combat/combat-sword-swing.wav, so renaming a key does not move the file.
        Register("weapon.sword.swing", BuildCue("weapon-sword-swing", "Sword swing", cat, "Combat/combat-sword-swing.wav", AudioCuePlaybackMode.OneShot, 45, 0.5, -1));
        Register("weapon.sword.impact", BuildCue("weapon-sword-impact", "Sword impact", cat, "Combat/combat-sword-impact.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("weapon.axe.swing", BuildCue("weapon-axe-swing", "Axe swing", cat, "Combat/combat-axe-swing.wav", AudioCuePlaybackMode.OneShot, 45, 0.6, -1));
        Register("weapon.axe.impact", BuildCue("weapon-axe-impact", "Axe impact", cat, "Combat/combat-axe-impact.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));
        Register("weapon.mace.swing", BuildCue("weapon-mace-swing", "Mace swing", cat, "Combat/combat-mace-swing.wav", AudioCuePlaybackMode.OneShot, 45, 0.7, -1));
        Register("weapon.mace.impact", BuildCue("weapon-mace-impact", "Mace impact", cat, "Combat/combat-mace-impact.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1));
        Register("weapon.dagger.attack", BuildCue("weapon-dagger-attack", "Dagger attack", cat, "Combat/combat-dagger-attack.wav", AudioCuePlaybackMode.OneShot, 40, 0.3, -1));
        Register("weapon.spear.attack", BuildCue("weapon-spear-attack", "Spear attack", cat, "Combat/combat-spear-attack.wav", AudioCuePlaybackMode.OneShot, 45, 0.5, -1));
        Register("weapon.bow.draw", BuildCue("weapon-bow-draw", "Bow draw", cat, "Combat/combat-bow-draw.wav", AudioCuePlaybackMode.OneShot, 35, 0.4, -1));
        Register("weapon.bow.release", BuildCue("weapon-bow-release", "Bow release", cat, "Combat/combat-bow-release.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("weapon.bow.impact", BuildCue("weapon-bow-impact", "Bow impact", cat, "Combat/combat-bow-impact.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("weapon.crossbow.fire", BuildCue("weapon-crossbow-fire", "Crossbow fire", cat, "Combat/combat-crossbow-fire.wav", AudioCuePlaybackMode.OneShot, 50, 1.0, -1));
        Register("weapon.unarmed.attack", BuildCue("weapon-unarmed-attack", "Unarmed attack", cat, "Combat/combat-unarmed-attack.wav", AudioCuePlaybackMode.OneShot, 35, 0.4, -1));
        Register("weapon.claw.attack", BuildCue("weapon-claw-attack", "Claw attack", cat, "Combat/combat-claw-attack.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("weapon.bite.attack", BuildCue("weapon-bite-attack", "Bite attack", cat, "Combat/combat-bite-attack.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));

        // These four combat cues (hit, miss, critical and failed) pass PortalReady explicitly.
        // Every other combat cue keeps the WaitingForKeystone default from BuildCue.
        Register("combat.hit", BuildCue("combat-hit", "Hit", cat, "Combat/combat-hit.wav", AudioCuePlaybackMode.OneShot, 45, 0.2, -1, ImplementationStatus.PortalReady));
        Register("combat.miss", BuildCue("combat-miss", "Miss", cat, "Combat/combat-miss.wav", AudioCuePlaybackMode.OneShot, 35, 0.3, -1, ImplementationStatus.PortalReady));
        Register("combat.critical", BuildCue("combat-critical", "Critical hit", cat, "Combat/combat-critical.wav", AudioCuePlaybackMode.OneShot, 80, 0, -1, ImplementationStatus.PortalReady));
        Register("combat.glancing", BuildCue("combat-glancing", "Glancing hit", cat, "Combat/combat-glancing.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("combat.block", BuildCue("combat-block", "Block", cat, "Combat/combat-block.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("combat.parry", BuildCue("combat-parry", "Parry", cat, "Combat/combat-parry.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));
        Register("combat.dodge", BuildCue("combat-dodge", "Dodge", cat, "Combat/combat-dodge.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("combat.counterattack", BuildCue("combat-counterattack", "Counterattack", cat, "Combat/combat-counterattack.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1));
        Register("combat.interrupted", BuildCue("combat-interrupted", "Interrupted attack", cat, "Combat/combat-interrupted.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("combat.failed", BuildCue("combat-failed", "Failed attack", cat, "Combat/combat-failed.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1, ImplementationStatus.PortalReady));
        Register("combat.resistance", BuildCue("combat-resistance", "Resistance", cat, "Combat/combat-resistance.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("combat.immunity", BuildCue("combat-immunity", "Immunity", cat, "Combat/combat-immunity.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("combat.armor-absorption", BuildCue("combat-armor-absorption", "Armor absorption", cat, "Combat/combat-armor-absorption.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("combat.shield-impact", BuildCue("combat-shield-impact", "Shield impact", cat, "Combat/combat-shield-impact.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));

        // Damage cues keep the event prefix "damage." but play files named combat-…-damage.wav
        // from the Combat folder.
        Register("damage.player-receives", BuildCue("damage-player-receives", "Player receives damage", cat, "Combat/combat-player-damage.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1));
        Register("damage.enemy-receives", BuildCue("damage-enemy-receives", "Enemy receives damage", cat, "Combat/combat-enemy-damage.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("damage.heavy", BuildCue("damage-heavy", "Heavy damage", cat, "Combat/combat-heavy-damage.wav", AudioCuePlaybackMode.OneShot, 75, 0, -1));
        // Here the event id and cue key diverge: the event is "damage.critical-damage", the key is
        // "damage-critical". The key is also distinct from "combat-critical", registered above, so
        // the duplicate check passes.
        Register("damage.critical-damage", BuildCue("damage-critical", "Critical damage", cat, "Combat/combat-critical-damage.wav", AudioCuePlaybackMode.OneShot, 85, 0, -1));
        Register("damage.poison", BuildCue("damage-poison", "Poison damage", cat, "Combat/combat-poison-damage.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("damage.fire", BuildCue("damage-fire", "Fire damage", cat, "Combat/combat-fire-damage.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));
        Register("damage.cold", BuildCue("damage-cold", "Cold damage", cat, "Combat/combat-cold-damage.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));
        Register("damage.lightning", BuildCue("damage-lightning", "Lightning damage", cat, "Combat/combat-lightning-damage.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1));
        Register("damage.bleeding", BuildCue("damage-bleeding", "Bleeding damage", cat, "Combat/combat-bleeding-damage.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("damage.dot", BuildCue("damage-dot", "Damage over time", cat, "Combat/combat-dot.wav", AudioCuePlaybackMode.OneShot, 35, 1, -1));
        Register("damage.shield-break", BuildCue("damage-shield-break", "Shield or barrier breaks", cat, "Combat/combat-shield-break.wav", AudioCuePlaybackMode.OneShot, 70, 0, -1));

        Register("defense.effect-expires", BuildCue("defense-effect-expires", "Defensive effect expires", cat, "Combat/combat-defense-expires.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));

        // Player death has priority 100, the highest value in this registry. The boss cues (begin,
        // boss death) are at 95.
        Register("death.enemy-ordinary", BuildCue("death-enemy-ordinary", "Ordinary enemy death", cat, "Combat/combat-enemy-death.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("death.enemy-elite", BuildCue("death-enemy-elite", "Elite enemy death", cat, "Combat/combat-elite-death.wav", AudioCuePlaybackMode.OneShot, 70, 0, -1));
        Register("death.enemy-boss", BuildCue("death-enemy-boss", "Boss death", cat, "Combat/combat-boss-death.wav", AudioCuePlaybackMode.OneShot, 95, 0, -1));
        Register("death.player", BuildCue("death-player", "Player death", cat, "Combat/combat-player-death.wav", AudioCuePlaybackMode.OneShot, 100, 0, -1));
        Register("death.party-member", BuildCue("death-party-member", "Party member death", cat, "Combat/combat-party-death.wav", AudioCuePlaybackMode.OneShot, 80, 0, -1));
        Register("death.revival", BuildCue("death-revival", "Revival", cat, "Combat/combat-revival.wav", AudioCuePlaybackMode.OneShot, 75, 0, -1));
        Register("death.resurrection", BuildCue("death-resurrection", "Resurrection", cat, "Combat/combat-resurrection.wav", AudioCuePlaybackMode.OneShot, 85, 0, -1));
        Register("death.recovery", BuildCue("death-recovery", "Recovery from incapacitation", cat, "Combat/combat-recovery.wav", AudioCuePlaybackMode.OneShot, 70, 0, -1));
        Register("death.return-to-safety", BuildCue("death-return-to-safety", "Return to safety after death", cat, "Combat/combat-return-to-safety.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1));

        // Status effects are all one-shots with no cooldown. status-buff-applied and the
        // magic-buff cue below share a display name but have different keys, so both are stored.
        Register("status.stun", BuildCue("status-stun", "Stun", cat, "Combat/combat-stun.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1));
        Register("status.silence", BuildCue("status-silence", "Silence", cat, "Combat/combat-silence.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));
        Register("status.blindness", BuildCue("status-blindness", "Blindness", cat, "Combat/combat-blindness.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));
        Register("status.poison-applied", BuildCue("status-poison-applied", "Poison applied", cat, "Combat/combat-poison-applied.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("status.burning", BuildCue("status-burning", "Burning", cat, "Combat/combat-burning.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));
        Register("status.freezing", BuildCue("status-freezing", "Freezing", cat, "Combat/combat-freezing.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));
        Register("status.slowing", BuildCue("status-slowing", "Slowing", cat, "Combat/combat-slowing.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("status.rooting", BuildCue("status-rooting", "Rooting", cat, "Combat/combat-rooting.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("status.fear", BuildCue("status-fear", "Fear", cat, "Combat/combat-fear.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("status.charm", BuildCue("status-charm", "Charm", cat, "Combat/combat-charm.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("status.sleep", BuildCue("status-sleep", "Sleep", cat, "Combat/combat-sleep.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("status.buff-applied", BuildCue("status-buff-applied", "Buff applied", cat, "Combat/combat-buff-applied.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("status.debuff-applied", BuildCue("status-debuff-applied", "Debuff applied", cat, "Combat/combat-debuff-applied.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("status.expiration", BuildCue("status-expiration", "Status effect expiration", cat, "Combat/combat-status-expires.wav", AudioCuePlaybackMode.OneShot, 35, 0, -1));
        Register("status.cleansed", BuildCue("status-cleansed", "Status effect cleansed", cat, "Combat/combat-cleansed.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
    }

    /// <summary>
    /// Magic and ability cues are registered with the same defaults: OneShot, no cooldown, -1 for
    /// maxConcurrent and WaitingForKeystone. Only priority and path vary between them.
    /// </summary>
    private void RegisterMagicAndAbilities()
    {
        var cat = AudioCategory.MagicAndAbilities;
        // Every file in this category lives under Magic/, including the ability.* cues, whose
        // names start with "ability-".
        Register("magic.cast-begin", BuildCue("magic-cast-begin", "Spellcasting begins", cat, "Magic/magic-cast-begin.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("magic.cast-success", BuildCue("magic-cast-success", "Successful cast", cat, "Magic/magic-cast-success.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("magic.cast-fail", BuildCue("magic-cast-fail", "Failed cast", cat, "Magic/magic-cast-fail.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("magic.cast-interrupted", BuildCue("magic-cast-interrupted", "Interrupted cast", cat, "Magic/magic-cast-interrupted.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("magic.fire", BuildCue("magic-fire", "Fire magic", cat, "Magic/magic-fire.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("magic.ice", BuildCue("magic-ice", "Ice magic", cat, "Magic/magic-ice.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("magic.lightning", BuildCue("magic-lightning", "Lightning magic", cat, "Magic/magic-lightning.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));
        Register("magic.healing", BuildCue("magic-healing", "Healing magic", cat, "Magic/magic-healing.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("magic.protection", BuildCue("magic-protection", "Protection magic", cat, "Magic/magic-protection.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("magic.offensive", BuildCue("magic-offensive", "Offensive magic", cat, "Magic/magic-offensive.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("magic.summoning", BuildCue("magic-summoning", "Summoning", cat, "Magic/magic-summoning.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1));
        Register("magic.teleportation", BuildCue("magic-teleportation", "Teleportation", cat, "Magic/magic-teleportation.wav", AudioCuePlaybackMode.OneShot, 65, 0, -1));
        Register("magic.buff", BuildCue("magic-buff", "Buff applied", cat, "Magic/magic-buff.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("magic.debuff", BuildCue("magic-debuff", "Debuff applied", cat, "Magic/magic-debuff.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("magic.resistance", BuildCue("magic-resistance", "Magic resistance", cat, "Magic/magic-resistance.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("ability.activate", BuildCue("ability-activate", "Ability activation", cat, "Magic/ability-activate.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("ability.failure", BuildCue("ability-failure", "Ability failure", cat, "Magic/ability-failure.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("ability.cooldown-complete", BuildCue("ability-cooldown-complete", "Cooldown completion", cat, "Magic/ability-cooldown-complete.wav", AudioCuePlaybackMode.OneShot, 35, 0, -1));
    }

    /// <summary>
    /// Weather is mostly ContinuousLoop, so BuildCue sets the loop flag to true for rain, wind,
    /// snow and blizzard. The two thunder cues are one-shots.
    /// </summary>
    private void RegisterWeather()
    {
        var cat = AudioCategory.Weather;
        // Loop cues here pass 0 cooldown and -1 for maxConcurrent. Only the one-shot thunder cues
        // below set real limits.
        Register("weather.light-rain", BuildCue("weather-light-rain", "Light rain loop", cat, "Weather/weather-rain-light.wav", AudioCuePlaybackMode.ContinuousLoop, 30, 0, -1));
        Register("weather.moderate-rain", BuildCue("weather-moderate-rain", "Moderate rain loop", cat, "Weather/weather-rain-moderate.wav", AudioCuePlaybackMode.ContinuousLoop, 35, 0, -1));
        Register("weather.heavy-rain", BuildCue("weather-heavy-rain", "Heavy rain loop", cat, "Weather/weather-rain-heavy.wav", AudioCuePlaybackMode.ContinuousLoop, 45, 0, -1));
        Register("weather.storm", BuildCue("weather-storm", "Storm loop", cat, "Weather/weather-storm.wav", AudioCuePlaybackMode.ContinuousLoop, 55, 0, -1));
        // Distant thunder passes a 15-second cooldown and 2 for maxConcurrent. Close thunder, on
        // the next line, passes 30 seconds and 1, plus a higher priority of 70 against 40.
        Register("weather.thunder-distant", BuildCue("weather-thunder-distant", "Distant thunder", cat, "Weather/weather-thunder-distant.wav", AudioCuePlaybackMode.OneShot, 40, 15, 2));
        Register("weather.thunder-close", BuildCue("weather-thunder-close", "Close thunder", cat, "Weather/weather-thunder-close.wav", AudioCuePlaybackMode.OneShot, 70, 30, 1));
        Register("weather.light-wind", BuildCue("weather-light-wind", "Light wind loop", cat, "Weather/weather-wind-light.wav", AudioCuePlaybackMode.ContinuousLoop, 25, 0, -1));
        Register("weather.strong-wind", BuildCue("weather-strong-wind", "Strong wind loop", cat, "Weather/weather-wind-strong.wav", AudioCuePlaybackMode.ContinuousLoop, 35, 0, -1));
        Register("weather.snow", BuildCue("weather-snow", "Snow loop", cat, "Weather/weather-snow.wav", AudioCuePlaybackMode.ContinuousLoop, 30, 0, -1));
        Register("weather.blizzard", BuildCue("weather-blizzard", "Blizzard loop", cat, "Weather/weather-blizzard.wav", AudioCuePlaybackMode.ContinuousLoop, 50, 0, -1));
    }

    /// <summary>
    /// Ambience entries are all ContinuousLoop with low priorities (20 to 30), no cooldown, -1 for
    /// maxConcurrent and the default status.
    /// </summary>
    private void RegisterAmbience()
    {
        var cat = AudioCategory.EnvironmentalAmbience;
        // Ambience keys use the "ambience-" prefix, while the music cues use "music-". So
        // ambience-forest-day and music-forest can coexist without hitting the duplicate check.
        Register("ambience.forest-day", BuildCue("ambience-forest-day", "Forest day ambience", cat, "Ambience/ambience-forest-day.wav", AudioCuePlaybackMode.ContinuousLoop, 20, 0, -1));
        Register("ambience.forest-night", BuildCue("ambience-forest-night", "Forest night ambience", cat, "Ambience/ambience-forest-night.wav", AudioCuePlaybackMode.ContinuousLoop, 20, 0, -1));
        Register("ambience.swamp", BuildCue("ambience-swamp", "Swamp ambience", cat, "Ambience/ambience-swamp.wav", AudioCuePlaybackMode.ContinuousLoop, 25, 0, -1));
        Register("ambience.desert", BuildCue("ambience-desert", "Desert ambience", cat, "Ambience/ambience-desert.wav", AudioCuePlaybackMode.ContinuousLoop, 20, 0, -1));
        Register("ambience.cave", BuildCue("ambience-cave", "Cave ambience", cat, "Ambience/ambience-cave.wav", AudioCuePlaybackMode.ContinuousLoop, 25, 0, -1));
        Register("ambience.dungeon", BuildCue("ambience-dungeon", "Dungeon ambience", cat, "Ambience/ambience-dungeon.wav", AudioCuePlaybackMode.ContinuousLoop, 30, 0, -1));
        Register("ambience.shoreline", BuildCue("ambience-shoreline", "Rocky shoreline ambience", cat, "Ambience/ambience-shoreline.wav", AudioCuePlaybackMode.ContinuousLoop, 25, 0, -1));
        Register("ambience.town", BuildCue("ambience-town", "Town ambience", cat, "Ambience/ambience-town.wav", AudioCuePlaybackMode.ContinuousLoop, 20, 0, -1));
        Register("ambience.tavern", BuildCue("ambience-tavern", "Tavern ambience", cat, "Ambience/ambience-tavern.wav", AudioCuePlaybackMode.ContinuousLoop, 20, 0, -1));
        Register("ambience.graveyard", BuildCue("ambience-graveyard", "Graveyard ambience", cat, "Ambience/ambience-graveyard.wav", AudioCuePlaybackMode.ContinuousLoop, 25, 0, -1));
    }

    /// <summary>
    /// Exploration cues are one-shots for doors, containers, traps, mechanisms and entering areas.
    /// Only the footstep sets a cooldown or a concurrency limit.
    /// </summary>
    private void RegisterExploration()
    {
        var cat = AudioCategory.ExplorationAndMovement;
        // Footstep has the lowest priority in this category (10), a 0.3-second cooldown and 2 for
        // maxConcurrent.
        Register("explore.footstep", BuildCue("explore-footstep", "Footstep", cat, "Exploration/explore-footstep.wav", AudioCuePlaybackMode.OneShot, 10, 0.3, 2));
        Register("explore.door-open", BuildCue("explore-door-open", "Door opening", cat, "Exploration/explore-door-open.wav", AudioCuePlaybackMode.OneShot, 35, 0, -1));
        Register("explore.door-close", BuildCue("explore-door-close", "Door closing", cat, "Exploration/explore-door-close.wav", AudioCuePlaybackMode.OneShot, 35, 0, -1));
        Register("explore.door-locked", BuildCue("explore-door-locked", "Locked door", cat, "Exploration/explore-door-locked.wav", AudioCuePlaybackMode.OneShot, 25, 0, -1));
        Register("explore.door-unlock", BuildCue("explore-door-unlock", "Unlocking door", cat, "Exploration/explore-door-unlock.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("explore.container-open", BuildCue("explore-container-open", "Container opening", cat, "Exploration/explore-container-open.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("explore.container-close", BuildCue("explore-container-close", "Container closing", cat, "Exploration/explore-container-close.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("explore.trap-trigger", BuildCue("explore-trap-trigger", "Trap triggered", cat, "Exploration/explore-trap-trigger.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("explore.trap-disarm", BuildCue("explore-trap-disarm", "Trap disarmed", cat, "Exploration/explore-trap-disarm.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("explore.secret-discovered", BuildCue("explore-secret-discovered", "Secret discovered", cat, "Exploration/explore-secret-discovered.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1));
        Register("explore.passage-revealed", BuildCue("explore-passage-revealed", "Hidden passage revealed", cat, "Exploration/explore-passage-revealed.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1));
        Register("explore.lever", BuildCue("explore-lever", "Lever or switch", cat, "Exploration/explore-lever.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("explore.gate", BuildCue("explore-gate", "Gate", cat, "Exploration/explore-gate.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("explore.bridge", BuildCue("explore-bridge", "Bridge mechanism", cat, "Exploration/explore-bridge.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("explore.water-splash", BuildCue("explore-water-splash", "Water splashing", cat, "Exploration/explore-water-splash.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("explore.enter-cave", BuildCue("explore-enter-cave", "Entering cave", cat, "Exploration/explore-enter-cave.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("explore.enter-building", BuildCue("explore-enter-building", "Entering building", cat, "Exploration/explore-enter-building.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("explore.enter-dungeon", BuildCue("explore-enter-dungeon", "Entering dungeon", cat, "Exploration/explore-enter-dungeon.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("explore.enter-settlement", BuildCue("explore-enter-settlement", "Entering settlement", cat, "Exploration/explore-enter-settlement.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
    }

    /// <summary>
    /// Inventory cues are all one-shots with no cooldown. Priorities fall between 30 and 45.
    /// </summary>
    private void RegisterInventory()
    {
        var cat = AudioCategory.InventoryAndEquipment;
        Register("inventory.pickup", BuildCue("inventory-pickup", "Item pickup", cat, "Inventory/inventory-pickup.wav", AudioCuePlaybackMode.OneShot, 35, 0, -1));
        Register("inventory.drop", BuildCue("inventory-drop", "Item drop", cat, "Inventory/inventory-drop.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("inventory.equip", BuildCue("inventory-equip", "Item equip", cat, "Inventory/inventory-equip.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("inventory.unequip", BuildCue("inventory-unequip", "Item unequip", cat, "Inventory/inventory-unequip.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("inventory.weapon-equip", BuildCue("inventory-weapon-equip", "Weapon equipped", cat, "Inventory/inventory-weapon-equip.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("inventory.armor-equip", BuildCue("inventory-armor-equip", "Armor equipped", cat, "Inventory/inventory-armor-equip.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("inventory.potion-consume", BuildCue("inventory-potion-consume", "Potion consumed", cat, "Inventory/inventory-potion-consume.wav", AudioCuePlaybackMode.OneShot, 35, 0, -1));
        Register("inventory.food-consume", BuildCue("inventory-food-consume", "Food consumed", cat, "Inventory/inventory-food-consume.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        // inventory-container-open differs from explore-container-open by its prefix, so both
        // register. The events inventory.container-open and explore.container-open are also
        // separate entries in _eventToCue.
        Register("inventory.container-open", BuildCue("inventory-container-open", "Container opened", cat, "Inventory/inventory-container-open.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("inventory.container-close", BuildCue("inventory-container-close", "Container closed", cat, "Inventory/inventory-container-close.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("inventory.currency-acquired", BuildCue("inventory-currency-acquired", "Currency acquired", cat, "Inventory/inventory-currency-acquired.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("inventory.currency-spent", BuildCue("inventory-currency-spent", "Currency spent", cat, "Inventory/inventory-currency-spent.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("inventory.item-purchased", BuildCue("inventory-item-purchased", "Item purchased", cat, "Inventory/inventory-item-purchased.wav", AudioCuePlaybackMode.OneShot, 35, 0, -1));
        Register("inventory.item-sold", BuildCue("inventory-item-sold", "Item sold", cat, "Inventory/inventory-item-sold.wav", AudioCuePlaybackMode.OneShot, 35, 0, -1));
        Register("inventory.item-transferred", BuildCue("inventory-item-transferred", "Item transferred", cat, "Inventory/inventory-item-transferred.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("inventory.item-broken", BuildCue("inventory-item-broken", "Item broken", cat, "Inventory/inventory-item-broken.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
    }

    /// <summary>
    /// Quest and progression cues share one category and the Quests/ folder, even for the
    /// "progression." events.
    /// </summary>
    private void RegisterQuests()
    {
        var cat = AudioCategory.QuestsAndProgression;
        Register("quest.accepted", BuildCue("quest-accepted", "Quest accepted", cat, "Quests/quest-accepted.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        // Objective progress passes a 2-second cooldown. XP gained passes 1 second. The other cues
        // in this method pass 0.
        Register("quest.objective-progress", BuildCue("quest-objective-progress", "Objective progress", cat, "Quests/quest-objective-progress.wav", AudioCuePlaybackMode.OneShot, 25, 2, -1));
        Register("quest.objective-complete", BuildCue("quest-objective-complete", "Objective completed", cat, "Quests/quest-objective-complete.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("quest.completed", BuildCue("quest-completed", "Quest completed", cat, "Quests/quest-completed.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1));
        Register("quest.failed", BuildCue("quest-failed", "Quest failed", cat, "Quests/quest-failed.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("quest.abandoned", BuildCue("quest-abandoned", "Quest abandoned", cat, "Quests/quest-abandoned.wav", AudioCuePlaybackMode.OneShot, 30, 0, -1));
        Register("quest.reward", BuildCue("quest-reward", "Reward received", cat, "Quests/quest-reward.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        // XP gained has priority 20, the lowest in this method. Level gained has 80, the highest.
        Register("progression.xp-gained", BuildCue("progression-xp-gained", "Experience gained", cat, "Quests/progression-xp-gained.wav", AudioCuePlaybackMode.OneShot, 20, 1, -1));
        Register("progression.level-gained", BuildCue("progression-level-gained", "Level gained", cat, "Quests/progression-level-gained.wav", AudioCuePlaybackMode.OneShot, 80, 0, -1));
        Register("progression.skill-increased", BuildCue("progression-skill-increased", "Skill increased", cat, "Quests/progression-skill-increased.wav", AudioCuePlaybackMode.OneShot, 35, 0, -1));
        Register("progression.ability-learned", BuildCue("progression-ability-learned", "Ability learned", cat, "Quests/progression-ability-learned.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("progression.spell-learned", BuildCue("progression-spell-learned", "Spell learned", cat, "Quests/progression-spell-learned.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        // Achievement and faction cues pass UnsupportedMechanic. They are the only entries in this
        // registry with that status.
        Register("progression.achievement-unlocked", BuildCue("progression-achievement-unlocked", "Achievement unlocked", cat, "Quests/progression-achievement-unlocked.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1, ImplementationStatus.UnsupportedMechanic));
        Register("progression.faction-changed", BuildCue("progression-faction-changed", "Faction standing changed", cat, "Quests/progression-faction-changed.wav", AudioCuePlaybackMode.OneShot, 35, 0, -1, ImplementationStatus.UnsupportedMechanic));
    }

    /// <summary>
    /// Registers the emote cues from a list of (id, displayWord) pairs instead of one line each.
    /// Every emote gets the same mode, priority, cooldown and limit.
    /// </summary>
    private void RegisterSocials()
    {
        var cat = AudioCategory.SocialsAndEmotes;
        // In every pair shown here the display word equals the id, so the display name repeats the
        // id. A duplicate id in this list would make Register throw during construction.
        foreach (var (id, displayWord) in new[]
        {
            ("burp", "burp"), ("fart", "fart"), ("laugh", "laugh"), ("giggle", "giggle"), ("cackle", "cackle"),
            ("sneeze", "sneeze"), ("cough", "cough"), ("snore", "snore"), ("cry", "cry"), ("sob", "sob"),
            ("sigh", "sigh"), ("gasp", "gasp"), ("cheer", "cheer"), ("applaud", "applaud"), ("whistle", "whistle"),
            ("yodel", "yodel"), ("battlecry", "battlecry"), ("roar", "roar"), ("growl", "growl"), ("howl", "howl"),
            ("bark", "bark"), ("meow", "meow"), ("drumroll", "drumroll"),
        })
        {
            // For the pair ("burp", "burp") this builds event "social.burp", key "social-burp",
            // display name "Social emote: burp" and path Social/social-burp.wav. Each emote passes
            // priority 30, a 3-second cooldown and 2 for maxConcurrent.
            Register($"social.{id}", BuildCue($"social-{id}", $"Social emote: {displayWord}", cat, $"Social/social-{id}.wav", AudioCuePlaybackMode.OneShot, 30, 3, 2));
        }
    }

    /// <summary>
    /// Communication cues cover messages, invitations, party and guild changes, and announcements.
    /// All are one-shots with no cooldown.
    /// </summary>
    private void RegisterCommunication()
    {
        var cat = AudioCategory.Communication;
        Register("comm.private-message", BuildCue("comm-private-message", "Private message received", cat, "Communication/comm-private-message.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("comm.party-message", BuildCue("comm-party-message", "Party message received", cat, "Communication/comm-party-message.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("comm.guild-message", BuildCue("comm-guild-message", "Guild message received", cat, "Communication/comm-guild-message.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("comm.channel-message", BuildCue("comm-channel-message", "Channel message received", cat, "Communication/comm-channel-message.wav", AudioCuePlaybackMode.OneShot, 35, 0, -1));
        Register("comm.party-invite", BuildCue("comm-party-invite", "Party invitation", cat, "Communication/comm-party-invite.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("comm.party-invite-accepted", BuildCue("comm-party-invite-accepted", "Party invitation accepted", cat, "Communication/comm-party-invite-accepted.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("comm.party-member-join", BuildCue("comm-party-member-join", "Party member joins", cat, "Communication/comm-party-member-join.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("comm.party-member-leave", BuildCue("comm-party-member-leave", "Party member leaves", cat, "Communication/comm-party-member-leave.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        Register("comm.guild-invite", BuildCue("comm-guild-invite", "Guild invitation", cat, "Communication/comm-guild-invite.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1));
        Register("comm.guild-membership-change", BuildCue("comm-guild-membership-change", "Guild membership change", cat, "Communication/comm-guild-membership-change.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1));
        Register("comm.friend-online", BuildCue("comm-friend-online", "Friend comes online", cat, "Communication/comm-friend-online.wav", AudioCuePlaybackMode.OneShot, 40, 0, -1));
        // The system announcement has priority 60, the highest in this category. Channel messages
        // have 35, the lowest.
        Register("comm.system-announcement", BuildCue("comm-system-announcement", "Important system announcement", cat, "Communication/comm-system-announcement.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1));
    }

    /// <summary>
    /// Every interface cue passes PortalReady explicitly. Priorities are low here: 3 to 25.
    /// </summary>
    private void RegisterInterface()
    {
        var cat = AudioCategory.Interface;
        // Button click passes a 0.1-second cooldown and 3 for maxConcurrent.
        Register("ui.button-click", BuildCue("ui-button-click", "Button click", cat, "UI/ui-button-click.wav", AudioCuePlaybackMode.OneShot, 5, 0.1, 3, ImplementationStatus.PortalReady));
        // Hover has priority 3, the lowest in this registry, with a 0.5-second cooldown and 2 for
        // maxConcurrent.
        Register("ui.hover", BuildCue("ui-hover", "Optional hover feedback", cat, "UI/ui-hover.wav", AudioCuePlaybackMode.OneShot, 3, 0.5, 2, ImplementationStatus.PortalReady));
        Register("ui.panel-open", BuildCue("ui-panel-open", "Panel opens", cat, "UI/ui-panel-open.wav", AudioCuePlaybackMode.OneShot, 15, 0, -1, ImplementationStatus.PortalReady));
        Register("ui.panel-close", BuildCue("ui-panel-close", "Panel closes", cat, "UI/ui-panel-close.wav", AudioCuePlaybackMode.OneShot, 15, 0, -1, ImplementationStatus.PortalReady));
        Register("ui.invalid-action", BuildCue("ui-invalid-action", "Invalid action", cat, "UI/ui-invalid-action.wav", AudioCuePlaybackMode.OneShot, 20, 0, -1, ImplementationStatus.PortalReady));
        Register("ui.notification", BuildCue("ui-notification", "Notification", cat, "UI/ui-notification.wav", AudioCuePlaybackMode.OneShot, 25, 0, -1, ImplementationStatus.PortalReady));
    }

    /// <summary>
    /// Connection and warning cues, all one-shots with PortalReady passed explicitly.
    /// Authentication failure has the highest priority here, 70.
    /// </summary>
    private void RegisterSystem()
    {
        var cat = AudioCategory.SystemAndConnection;
        // The "sys." event prefix maps to "sys-" keys and files under System/.
        Register("sys.connection-established", BuildCue("sys-connection-established", "Connection established", cat, "System/sys-connection-established.wav", AudioCuePlaybackMode.OneShot, 50, 0, -1, ImplementationStatus.PortalReady));
        Register("sys.connection-lost", BuildCue("sys-connection-lost", "Connection lost", cat, "System/sys-connection-lost.wav", AudioCuePlaybackMode.OneShot, 60, 0, -1, ImplementationStatus.PortalReady));
        Register("sys.reconnection", BuildCue("sys-reconnection", "Reconnection", cat, "System/sys-reconnection.wav", AudioCuePlaybackMode.OneShot, 55, 0, -1, ImplementationStatus.PortalReady));
        Register("sys.auth-failure", BuildCue("sys-auth-failure", "Authentication failure", cat, "System/sys-auth-failure.wav", AudioCuePlaybackMode.OneShot, 70, 0, -1, ImplementationStatus.PortalReady));
        Register("sys.warning", BuildCue("sys-warning", "System warning", cat, "System/sys-warning.wav", AudioCuePlaybackMode.OneShot, 45, 0, -1, ImplementationStatus.PortalReady));
    }

    /// <summary>
    /// Music is registered last. Its keys start with "music-", so they can't collide with keys from
    /// earlier categories.
    /// </summary>
    private void RegisterMusic()
    {
        var cat = AudioCategory.BackgroundMusic;
        // Looping tracks pass priorities from 20 (exploration and location music) up to 70 (boss
        // music).
        Register("music.exploration", BuildCue("music-exploration", "General exploration music", cat, "Music/music-exploration.wav", AudioCuePlaybackMode.ContinuousLoop, 20, 0, -1));
        Register("music.forest", BuildCue("music-forest", "Forest music", cat, "Music/music-forest.wav", AudioCuePlaybackMode.ContinuousLoop, 20, 0, -1));
        Register("music.desert", BuildCue("music-desert", "Desert music", cat, "Music/music-desert.wav", AudioCuePlaybackMode.ContinuousLoop, 20, 0, -1));
        Register("music.settlement", BuildCue("music-settlement", "Settlement music", cat, "Music/music-settlement.wav", AudioCuePlaybackMode.ContinuousLoop, 20, 0, -1));
        Register("music.tavern", BuildCue("music-tavern", "Tavern music", cat, "Music/music-tavern.wav", AudioCuePlaybackMode.ContinuousLoop, 20, 0, -1));
        Register("music.dungeon", BuildCue("music-dungeon", "Dungeon music", cat, "Music/music-dungeon.wav", AudioCuePlaybackMode.ContinuousLoop, 25, 0, -1));
        Register("music.combat", BuildCue("music-combat", "Combat music", cat, "Music/music-combat.wav", AudioCuePlaybackMode.ContinuousLoop, 40, 0, -1));
        Register("music.boss", BuildCue("music-boss", "Boss encounter music", cat, "Music/music-boss.wav", AudioCuePlaybackMode.ContinuousLoop, 70, 0, -1));
        // Victory and defeat music are OneShot, so BuildCue sets their loop flag to false, unlike
        // the looping tracks above. They also carry the highest priorities in this category, 80
        // and 85.
        Register("music.victory", BuildCue("music-victory", "Victory music", cat, "Music/music-victory.wav", AudioCuePlaybackMode.OneShot, 80, 0, -1));
        Register("music.defeat", BuildCue("music-defeat", "Defeat music", cat, "Music/music-defeat.wav", AudioCuePlaybackMode.OneShot, 85, 0, -1));
    }
}

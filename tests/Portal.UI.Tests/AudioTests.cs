/*
 * Checks that the audio event registry maps event names to cue definitions and that the mixer
 * combines master and category volumes with mute flags. It also checks that mixer settings survive
 * a snapshot round trip.
 */
using Portal.UI.Audio;

namespace Portal.UI.Tests;

public class AudioTests
{
    [Fact]
    public void RegistryResolvesEventsToTheirCuesIgnoringCase()
    {
        var registry = new AudioEventRegistry();

        // An upper-case event name resolves, so lookup ignores case.
        Assert.True(registry.TryResolveEvent("COMBAT.HIT", out var hit));
        Assert.Equal("combat-hit", hit.CueKey);
        Assert.Equal(AudioCategory.Combat, hit.Category);
        Assert.False(hit.IsLooping);
        Assert.Equal(ImplementationStatus.PortalReady, hit.Status);

        // The event name and cue key differ here, so resolution goes through a mapping rather than
        // reusing the name.
        Assert.True(registry.TryResolveEvent("damage.critical-damage", out var critical));
        Assert.Equal("damage-critical", critical.CueKey);
        Assert.True(registry.TryResolveEvent("music.forest", out var forest));
        Assert.True(forest.IsLooping);
        Assert.True(registry.TryResolveEvent("music.victory", out var victory));
        Assert.False(victory.IsLooping);
        Assert.True(registry.TryGetCue("social-laugh", out var laugh));
        Assert.Equal(("Social/social-laugh.wav", 2, 3d), (laugh.RelativeAssetPath, laugh.MaxConcurrent, laugh.CooldownSeconds));

        Assert.False(registry.TryResolveEvent("no.such.event", out _));
        // Count equals the number of distinct lower-cased cue keys, so no two cues differ only by
        // case.
        Assert.Equal(registry.Count, registry.AllCues.Select(c => c.CueKey.ToLowerInvariant()).Distinct().Count());
    }

    [Fact]
    public void MixerGainIsMasterTimesCategoryAndMuteWins()
    {
        var mixer = new AudioMixer();
        var changes = 0;
        mixer.Changed += (_, _) => changes++;
        // The catalogue is indexed by the enum value cast to int, so All must be ordered like
        // AudioCategory.
        Assert.Equal(AudioCategoryCatalog.All[(int)AudioCategory.BackgroundMusic].DefaultVolume,
            mixer.GetCategoryVolume(AudioCategory.BackgroundMusic));

        mixer.MasterVolume = 0.8;
        mixer.SetCategoryVolume(AudioCategory.Combat, 0.5);
        // The effective gain is master times category: 0.8 × 0.5 = 0.4, compared to six decimal
        // places.
        Assert.Equal(0.4, mixer.GetEffectiveGain(AudioCategory.Combat), 6);
        mixer.SetCategoryVolume(AudioCategory.Combat, 7);
        Assert.Equal(1.0, mixer.GetCategoryVolume(AudioCategory.Combat));

        mixer.SetCategoryMute(AudioCategory.Combat, true);
        Assert.Equal(0, mixer.GetEffectiveGain(AudioCategory.Combat));
        // The gain is 0.8 with master at 0.8, so Communication's default category volume is 1.0.
        Assert.Equal(0.8, mixer.GetEffectiveGain(AudioCategory.Communication), 6);
        mixer.MasterMuted = true;
        Assert.Equal(0, mixer.GetEffectiveGain(AudioCategory.Communication));
        // Five setter calls were made: the master volume, two volume sets, the category mute and
        // the master mute. Each one raised Changed once.
        Assert.Equal(5, changes);

        var other = new AudioMixer();
        // The snapshot carries both the mute flag and the volume already clamped to 1.0 into a
        // fresh mixer.
        other.ApplySnapshot(mixer.GetSnapshot());
        Assert.True(other.GetCategoryMute(AudioCategory.Combat));
        Assert.Equal(1.0, other.GetCategoryVolume(AudioCategory.Combat));
    }
}

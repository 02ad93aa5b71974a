using System;
using System.Collections.Generic;

namespace Portal.UI.Audio;

/// <summary>
/// Holds per-category volume, mute, and the master gain/mute state. Thread-safe:
/// reads are cheap, writes are serialized behind a lock so a PortalWorker
/// thread changing the master volume can race the UI thread reading it without
/// corrupting state. Changed events are raised off whatever thread wrote the
/// change; subscribers must marshal to the UI thread themselves.
/// </summary>
public sealed class AudioMixer
{
    /// <summary>
    /// Must equal the number of AudioCategory members; arrays are indexed by the enum value cast to
    /// int, so adding a category without raising this throws IndexOutOfRange.
    /// </summary>
    private const int CategoryCount = 12;

    private readonly object _gate = new();
    private double _masterVolume = 1.0;
    private bool _masterMuted;
    private readonly double[] _categoryVolumes = new double[CategoryCount];
    private readonly bool[] _categoryMuted = new bool[CategoryCount];

    public AudioMixer()
    {
        // Seeds defaults from the catalog by position, so AudioCategoryCatalog.All must list
        // categories in enum order and hold at least CategoryCount entries.
        for (var i = 0; i < CategoryCount; i++)
            _categoryVolumes[i] = AudioCategoryCatalog.All[i].DefaultVolume;
    }

    public event EventHandler? Changed;

    public double MasterVolume
    {
        get => _masterVolume;
        set
        {
            // Clamping happens before the equality check, so setting 1.5 when already at 1.0
            // raises no Changed event.
            var clamped = Math.Clamp(value, 0.0, 1.0);
            lock (_gate)
            {
                if (_masterVolume == clamped) return;
                _masterVolume = clamped;
            }
            // Raised outside the lock so a handler that reads the mixer back cannot deadlock; it
            // runs on the writing thread.
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public bool MasterMuted
    {
        get => _masterMuted;
        set
        {
            lock (_gate)
            {
                if (_masterMuted == value) return;
                _masterMuted = value;
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public double GetCategoryVolume(AudioCategory category)
    {
        lock (_gate) return _categoryVolumes[(int)category];
    }

    public void SetCategoryVolume(AudioCategory category, double volume)
    {
        var clamped = Math.Clamp(volume, 0.0, 1.0);
        lock (_gate)
        {
            if (_categoryVolumes[(int)category] == clamped) return;
            _categoryVolumes[(int)category] = clamped;
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public bool GetCategoryMute(AudioCategory category)
    {
        lock (_gate) return _categoryMuted[(int)category];
    }

    public void SetCategoryMute(AudioCategory category, bool muted)
    {
        lock (_gate)
        {
            if (_categoryMuted[(int)category] == muted) return;
            _categoryMuted[(int)category] = muted;
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The final gain the engine should apply for <paramref name="category"/>:
    /// zero if either the master or the category is muted, otherwise the
    /// product of master volume × category volume.
    /// </summary>
    public double GetEffectiveGain(AudioCategory category)
    {
        lock (_gate)
        {
            // Mute wins over volume: a muted category reports 0 even at full volume, yet keeps its
            // stored volume for unmute.
            if (_masterMuted || _categoryMuted[(int)category]) return 0.0;
            // Example: master 0.8 × category 0.5 gives 0.4.
            return _masterVolume * _categoryVolumes[(int)category];
        }
    }

    public (AudioCategory Category, double Volume, bool Muted)[] GetSnapshot()
    {
        lock (_gate)
        {
            // Indexed by enum value, so entry i always describes (AudioCategory)i.
            var result = new (AudioCategory, double, bool)[CategoryCount];
            for (var i = 0; i < CategoryCount; i++)
                result[i] = ((AudioCategory)i, _categoryVolumes[i], _categoryMuted[i]);
            return result;
        }
    }

    public void ApplySnapshot(IEnumerable<(AudioCategory Category, double Volume, bool Muted)> snapshot)
    {
        bool changed = false;
        lock (_gate)
        {
            foreach (var (category, volume, muted) in snapshot)
            {
                var index = (int)category;
                // Out-of-range categories from a stored snapshot are skipped rather than throwing.
                if (index < 0 || index >= CategoryCount) continue;
                var clampedVolume = Math.Clamp(volume, 0.0, 1.0);
                if (_categoryVolumes[index] != clampedVolume)
                {
                    _categoryVolumes[index] = clampedVolume;
                    changed = true;
                }
                if (_categoryMuted[index] != muted)
                {
                    _categoryMuted[index] = muted;
                    changed = true;
                }
            }
        }
        // One Changed event for the whole batch, and none if nothing differed.
        if (changed) Changed?.Invoke(this, EventArgs.Empty);
    }
}

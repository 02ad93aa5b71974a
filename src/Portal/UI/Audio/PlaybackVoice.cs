using System;
using System.Windows.Media;

namespace Portal.UI.Audio;

/// <summary>
/// One actively playing (or recently finished) sound. Owns a dedicated
/// MediaPlayer so multiple sounds can play at once (footsteps, an attack, and
/// ambience concurrently) without interrupting one another. Must be driven
/// from the UI thread - MediaPlayer and DispatcherTimer are both UI-thread
/// affined. Call Dispose when the voice is fully finished so the underlying
/// player releases its decoder/stream.
/// </summary>
public sealed class PlaybackVoice : IDisposable
{
    private readonly MediaPlayer _player = new();
    private readonly System.Windows.Threading.DispatcherTimer _fadeTimer = new();
    private readonly object _gate = new();

    private bool _disposed;
    private double _targetVolume;
    private double _fadeSecondsRemaining;
    private bool _isFadingOut;
    private bool _stopWhenFadeComplete;

    public AudioCue Cue { get; }
    public string VoiceId { get; }
    public AudioCategory Category { get; }
    public int Priority { get; }
    public bool IsLooping { get; }

    /// <summary>True while an actual clip is loaded and not yet finished.</summary>
    public bool IsPlaying
    {
        // Before the clip opens, or after it failed to, NaturalDuration has no time span and this
        // is false.
        get { lock (_gate) return !_disposed && _player.Source is not null && _player.NaturalDuration.HasTimeSpan && _player.Position < _player.NaturalDuration.TimeSpan; }
    }

    public double CurrentVolume { get { lock (_gate) return _player.Volume; } }

    public bool IsFading { get { lock (_gate) return _fadeSecondsRemaining > 0; } }

    /// <summary>Raised when a non-looping clip plays through to its end, or a fade stops the voice.</summary>
    public event EventHandler? PlaybackEnded;

    /// <summary>Raised when the underlying player fails to open or decode the clip.</summary>
    public event EventHandler? PlaybackFailed;

    public PlaybackVoice(string voiceId, AudioCue cue, AudioCategory category, int priority, bool isLooping)
    {
        VoiceId = voiceId ?? throw new ArgumentNullException(nameof(voiceId));
        Cue = cue;
        Category = category;
        Priority = priority;
        IsLooping = isLooping;

        _player.Volume = 1.0;
        _player.MediaEnded += OnMediaEnded;
        _player.MediaFailed += OnMediaFailed;

        // 25 ms ticks give about 40 volume steps per second.
        _fadeTimer.Interval = TimeSpan.FromMilliseconds(25);
        _fadeTimer.Tick += OnFadeTick;
    }

    /// <summary>
    /// Opens <paramref name="filePath"/> and starts playback at
    /// <paramref name="volume"/> (0.0–1.0). Returns false if the file can't be
    /// opened, in which case the voice is left stopped and should be discarded.
    /// </summary>
    public bool OpenAndPlay(string filePath, double volume)
    {
        lock (_gate)
        {
            if (_disposed) return false;
            try
            {
                var uri = new Uri(filePath, UriKind.Absolute);
                // Open is asynchronous; a bad or unreadable file surfaces later through
                // MediaFailed, not as an exception here.
                _player.Open(uri);
                // The clamped target is remembered so a later fade starts from a known value.
                _targetVolume = Math.Clamp(volume, 0.0, 1.0);
                _player.Volume = _targetVolume;
                _player.Play();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>Stops playback immediately without waiting for any fade.</summary>
    public void Stop()
    {
        lock (_gate)
        {
            if (_disposed) return;
            _fadeTimer.Stop();
            _fadeSecondsRemaining = 0;
            _isFadingOut = false;
            _stopWhenFadeComplete = false;
            try { _player.Stop(); } catch { }
            try { _player.Close(); } catch { }
        }
    }

    /// <summary>
    /// Fades from the current volume to <paramref name="targetVolume"/> over
    /// <paramref name="fadeSeconds"/>. If <paramref name="stopOnComplete"/>
    /// is true and the target reaches zero, playback stops at the end of the
    /// fade.
    /// </summary>
    public void FadeTo(double targetVolume, double fadeSeconds, bool stopOnComplete = false)
    {
        lock (_gate)
        {
            if (_disposed) return;
            _targetVolume = Math.Clamp(targetVolume, 0.0, 1.0);
            _stopWhenFadeComplete = stopOnComplete;

            // Zero or negative duration applies the target at once and may stop immediately, with
            // no timer tick.
            if (fadeSeconds <= 0)
            {
                _player.Volume = _targetVolume;
                _fadeSecondsRemaining = 0;
                _isFadingOut = false;
                _fadeTimer.Stop();
                if (_stopWhenFadeComplete && _targetVolume <= 0)
                {
                    Stop();
                    PlaybackEnded?.Invoke(this, EventArgs.Empty);
                }
                return;
            }

            _fadeSecondsRemaining = fadeSeconds;
            // Recorded for state only; the tick logic moves toward the target in either direction.
            _isFadingOut = _targetVolume < _player.Volume;
            if (!_fadeTimer.IsEnabled) _fadeTimer.Start();
        }
    }

    /// <summary>
    /// Mutes or unmutes the underlying MediaPlayer without touching the
    /// voice's fade state or lifetime.
    /// </summary>
    public void SetMuted(bool muted)
    {
        lock (_gate)
        {
            if (_disposed) return;
            _player.IsMuted = muted;
        }
    }

    private void OnMediaEnded(object? sender, EventArgs e)
    {
        // Looping rewinds in place and never raises PlaybackEnded.
        if (IsLooping)
        {
            try
            {
                _player.Position = TimeSpan.Zero;
                _player.Play();
            }
            catch { }
            return;
        }
        PlaybackEnded?.Invoke(this, EventArgs.Empty);
    }

    private void OnMediaFailed(object? sender, ExceptionEventArgs e)
    {
        PlaybackFailed?.Invoke(this, EventArgs.Empty);
    }

    private void OnFadeTick(object? sender, EventArgs e)
    {
        lock (_gate)
        {
            if (_disposed)
            {
                _fadeTimer.Stop();
                return;
            }

            // Remaining time is decremented by the nominal interval, not by real elapsed time, so
            // a delayed tick stretches the fade.
            _fadeSecondsRemaining -= _fadeTimer.Interval.TotalSeconds;
            if (_fadeSecondsRemaining <= 0)
            {
                _player.Volume = _targetVolume;
                _fadeSecondsRemaining = 0;
                _isFadingOut = false;
                _fadeTimer.Stop();
                if (_stopWhenFadeComplete && _targetVolume <= 0)
                {
                    Stop();
                    PlaybackEnded?.Invoke(this, EventArgs.Empty);
                }
                return;
            }

            // Step toward the target each tick; the remaining time shrinks
            // as the fade continues.
            var progress = 1.0 - (_fadeSecondsRemaining / Math.Max(_fadeSecondsRemaining + _fadeTimer.Interval.TotalSeconds, 0.001));
            var startVolume = _player.Volume;
            // Starts from the current volume each tick, so a FadeTo mid-fade continues smoothly
            // from wherever the volume is.
            var newVolume = startVolume + (_targetVolume - startVolume) * Math.Min(progress * 4, 1.0);
            _player.Volume = Math.Clamp(newVolume, 0, 1.0);
        }
    }

    public void Dispose()
    {
        lock (_gate)
        {
            if (_disposed) return;
            _disposed = true;
            _fadeTimer.Stop();
            // Detaching handlers stops late MediaEnded or Tick callbacks from reaching a disposed
            // voice.
            _fadeTimer.Tick -= OnFadeTick;
            _player.MediaEnded -= OnMediaEnded;
            _player.MediaFailed -= OnMediaFailed;
            try { _player.Stop(); } catch { }
            try { _player.Close(); } catch { }
        }
        GC.SuppressFinalize(this);
    }
}

/*
 * Plays short sound effects and looping ambience from WAV files under the application's
 * Assets/Audio folder, picking cues from a registry by event ID or cue key. Each play request
 * passes through these checks in turn: the enabled flag, a per-cue cooldown, a per-event duplicate
 * window, asset path validation, a per-cue concurrency cap and global voice stealing. Only then is
 * a new playback voice opened and recorded. All shared dictionaries are read and written under one
 * lock object, while voice playback, fading and disposal mostly happen outside it. A dispatcher
 * timer prunes old timestamps, and mixer changes are pushed to every live voice's gain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace Portal.UI.Audio
{
    /// <summary>
    /// Singleton audio engine for in-app SFX and ambience.
    /// Manages playback voices with voice count limiting,
    /// cooldown tracking, crossfading loops, and category mixing.
    /// </summary>
    public sealed class AudioEngine : IDisposable
    {
        /// <summary>
        /// Lazy in its default mode builds the engine once even if Instance is first read from
        /// several threads at the same time; the constructor then binds to the dispatcher of
        /// whichever thread that was.
        /// </summary>
        private static readonly Lazy<AudioEngine> _instance = new(() => new AudioEngine());
        public static AudioEngine Instance => _instance.Value;

        private readonly Dispatcher _dispatcher;
        private readonly object _gate = new();

        private readonly AudioEventRegistry _registry = new();
        private readonly AudioMixer _mixer = new();
        private readonly AudioDeviceManager _deviceManager = new();

        /// <summary>
        /// Keyed by the 32-digit GUID string created for each voice; a voice stays here while it
        /// fades out and leaves only through RemoveVoice or StopAll.
        /// </summary>
        private readonly Dictionary<string, PlaybackVoice> _voices = new(StringComparer.Ordinal);
        /// <summary>
        /// Keyed by cue key and stamped only after a cue actually starts, so a failed or skipped
        /// attempt never begins a cooldown.
        /// </summary>
        private readonly Dictionary<string, DateTime> _cooldowns = new(StringComparer.Ordinal);
        /// <summary>
        /// Keyed by event ID rather than cue key, so two events that map to the same cue do not
        /// suppress each other.
        /// </summary>
        private readonly Dictionary<string, DateTime> _recentEvents = new(StringComparer.Ordinal);
        /// <summary>
        /// Holds at most one loop voice per cue key; overwriting the entry in PlayLoopInternal is
        /// what lets an older crossfading voice end without clearing the newer one.
        /// </summary>
        private readonly Dictionary<string, string> _activeLoops = new(StringComparer.Ordinal); // cueKey -> voiceId

        private int _maxConcurrentVoices = 32;
        private bool _isEnabled;
        private bool _disposed;
        private readonly TimeSpan _duplicateSuppressionWindow = TimeSpan.FromSeconds(0.5);
        private readonly DispatcherTimer _maintenanceTimer;

        /// <summary>
        /// The DispatcherTimer is created on the constructing thread, so its ticks run every 200 ms
        /// on that thread's dispatcher and need that dispatcher to be running.
        /// </summary>
        private AudioEngine()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;

            _mixer.Changed += OnMixerChanged;

            _maintenanceTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
            _maintenanceTimer.Tick += OnMaintenanceTick;
            _maintenanceTimer.Start();
        }

        // ---------- Public API ----------

        /// <summary>Whether the audio engine is enabled (master on/off).</summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // The compare and the assignment happen together under the lock, so the
                // diagnostics update and StopAll below run only when the value truly changes;
                // setting false twice stops voices once.
                lock (_gate)
                {
                    if (_isEnabled == value) return;
                    _isEnabled = value;
                }

                AudioDiagnostics.IsEnabled = value;

                if (!value)
                    StopAll();
            }
        }

        /// <summary>Access the mixer for direct category and master volume control.</summary>
        public AudioMixer Mixer => _mixer;

        /// <summary>Access the device manager for output device selection.</summary>
        public AudioDeviceManager DeviceManager => _deviceManager;

        /// <summary>Access the event registry for custom cue registration.</summary>
        public AudioEventRegistry Registry => _registry;

        /// <summary>Maximum concurrent playback voices. Lower-priority voices are stolen when the limit is reached.</summary>
        public int MaxConcurrentVoices
        {
            get => _maxConcurrentVoices;
            // Values below one are raised to one, so 0 or -5 both give a limit of a single voice.
            set => _maxConcurrentVoices = Math.Max(1, value);
        }

        /// <summary>Current number of active playback voices.</summary>
        public int ActiveVoiceCount
        {
            get
            {
                lock (_gate) return _voices.Count;
            }
        }

        /// <summary>
        /// Play a one-shot sound effect by event ID.
        /// </summary>
        public PlayResult PlayOneShot(
            string eventId,
            bool allowDuplicate = false,
            bool respectContext = true,
            bool playWhenUnfocused = true)
        {
            // The enabled flag is checked before the registry lookup, so a disabled engine reports
            // Disabled even for an unknown event ID.
            if (!_isEnabled)
            {
                AudioDiagnostics.CueSkipped(eventId, PlayResult.Disabled);
                return PlayResult.Disabled;
            }

            if (!_registry.TryResolveEvent(eventId, out AudioCue cue) || cue == null)
            {
                AudioDiagnostics.CueSkipped(eventId, PlayResult.Failed, "no mapping");
                return PlayResult.Failed;
            }

            return PlayCueInternal(cue, eventId, false, allowDuplicate, respectContext, playWhenUnfocused);
        }

        /// <summary>
        /// Play a cue directly by cue key.
        /// </summary>
        public PlayResult PlayCue(
            string cueKey,
            string? eventId = null,
            bool allowDuplicate = false,
            bool respectContext = true,
            bool playWhenUnfocused = true)
        {
            // When no event ID is given, the cue key becomes the duplicate-suppression key, so
            // repeated calls with the same cue key within half a second are suppressed.
            if (!_isEnabled)
            {
                AudioDiagnostics.CueSkipped(cueKey, PlayResult.Disabled);
                return PlayResult.Disabled;
            }

            if (!_registry.TryGetCue(cueKey, out AudioCue cue) || cue == null)
            {
                AudioDiagnostics.CueSkipped(cueKey, PlayResult.Failed, "cue not found");
                return PlayResult.Failed;
            }

            return PlayCueInternal(cue, eventId ?? cueKey, false, allowDuplicate, respectContext, playWhenUnfocused);
        }

        /// <summary>
        /// Play a looping ambient cue. Calling PlayLoop with the same event ID restarts or replaces.
        /// </summary>
        public PlayResult PlayLoop(
            string eventId,
            double crossfadeSeconds = 1.0)
        {
            // Only cues whose IsLooping flag is set are accepted; a one-shot cue mapped to this
            // event returns Failed here rather than playing once.
            if (!_isEnabled)
            {
                AudioDiagnostics.CueSkipped(eventId, PlayResult.Disabled);
                return PlayResult.Disabled;
            }

            if (!_registry.TryResolveEvent(eventId, out AudioCue cue) || cue == null || !cue.IsLooping)
            {
                AudioDiagnostics.CueSkipped(eventId, PlayResult.Failed, "not a looping cue");
                return PlayResult.Failed;
            }

            return PlayLoopInternal(cue, eventId, crossfadeSeconds);
        }

        /// <summary>
        /// Stop a looping cue with optional crossfade-out.
        /// </summary>
        public void StopLoop(string eventId, double fadeSeconds = 1.0)
        {
            // Removing the loop entry under the lock means a PlayLoop call made during the fade
            // finds no old loop and starts its voice at full gain without crossfading; the fading
            // voice itself stays in the voice table.
            string? voiceId = null;
            PlaybackVoice? voice;

            lock (_gate)
            {
                if (!_registry.TryResolveEvent(eventId, out AudioCue cue) || cue == null
                    || !_activeLoops.Remove(cue.CueKey, out voiceId))
                    return;
                _voices.TryGetValue(voiceId, out voice);
            }

            if (voice != null)
            {
                voice.FadeTo(0, fadeSeconds, stopOnComplete: true);
            }
        }

        /// <summary>
        /// Immediately stop all active playback.
        /// </summary>
        public void StopAll()
        {
            // The table is copied and cleared under the lock, and the voices are stopped and
            // disposed outside it. Each call is wrapped so that one voice throwing does not leave
            // the rest playing. Any later RemoveVoice for these ids finds nothing to remove.
            List<PlaybackVoice> toStop;

            lock (_gate)
            {
                toStop = _voices.Values.ToList();
                _voices.Clear();
                _activeLoops.Clear();
            }

            foreach (var voice in toStop)
            {
                try { voice.Stop(); } catch { }
                try { voice.Dispose(); } catch { }
            }

            AudioDiagnostics.ActiveVoices = 0;
        }

        /// <summary>
        /// Set mute state for a category.
        /// </summary>
        public void SetCategoryEnabled(AudioCategory category, bool enabled)
        {
            _mixer.SetCategoryMute(category, !enabled);
        }

        /// <summary>
        /// Check if a category is enabled.
        /// </summary>
        public bool GetCategoryEnabled(AudioCategory category)
        {
            return !_mixer.GetCategoryMute(category);
        }

        /// <summary>
        /// Safely resolve an asset path relative to the output audio directory.
        /// Rejects path traversal attempts and non-WAV files.
        /// </summary>
        public string? ResolveAssetPath(string? relativeAssetPath)
        {
            // Returns null for null, empty or whitespace input and for every rejected path, so
            // callers only need a null check.
            if (string.IsNullOrWhiteSpace(relativeAssetPath))
                return null;

            // Normalize and reject traversal
            var normalized = relativeAssetPath.Replace('\\', '/');
            // Backslashes become forward slashes first, so a Windows-style "..\" segment is caught
            // by the same test. For example "sfx\click.wav" becomes "sfx/click.wav", while
            // "../x.wav", "/x.wav" and anything containing "://" are rejected.
            if (normalized.Contains("..") || normalized.StartsWith("/") || normalized.Contains("://"))
                return null;

            // Must be .wav
            if (!normalized.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
                return null;

            var baseDir = AppContext.BaseDirectory;
            var combined = Path.GetFullPath(Path.Combine(baseDir, "Assets", "Audio", normalized));
            var allowedBase = Path.GetFullPath(Path.Combine(baseDir, "Assets", "Audio"));

            // After GetFullPath resolves the combined path, it must still begin with the audio
            // folder's full path, compared case-sensitively, and the file must exist on disk.
            if (!combined.StartsWith(allowedBase, StringComparison.Ordinal))
                return null;

            if (!File.Exists(combined))
                return null;

            return combined;
        }

        /// <summary>
        /// Dispose the audio engine and all resources.
        /// Thread-safe and idempotent.
        /// </summary>
        public void Dispose()
        {
            // Only the first call gets past the flag check. The timer is stopped before voices are
            // torn down, so no maintenance tick runs during StopAll. The mixer handler is detached
            // afterwards, so gain updates no longer reach the engine.
            lock (_gate)
            {
                if (_disposed) return;
                _disposed = true;
            }

            _maintenanceTimer.Stop();

            StopAll();

            _mixer.Changed -= OnMixerChanged;
            AudioDiagnostics.Shutdown();
        }

        // ---------- Private Methods ----------

        private PlayResult PlayCueInternal(
            AudioCue cue,
            string eventId,
            bool isLooping,
            bool allowDuplicate,
            bool respectContext,
            bool playWhenUnfocused)
        {
            // Cooldown check
            if (cue.CooldownSeconds > 0)
            {
                // Checks run in a fixed order: cooldown by cue key, duplicate window by event ID,
                // asset path, per-cue cap, then voice stealing. For example, a cue with a 2-second
                // cooldown played 1.5 seconds ago yields OnCooldown. The same event ID again after
                // 0.3 seconds yields DuplicateSuppressed, because 0.3 falls inside the 0.5-second
                // window.
                lock (_gate)
                {
                    if (_cooldowns.TryGetValue(cue.CueKey, out var lastPlayed))
                    {
                        var elapsed = (DateTime.UtcNow - lastPlayed).TotalSeconds;
                        if (elapsed < cue.CooldownSeconds)
                        {
                            AudioDiagnostics.CueSkipped(cue.CueKey, PlayResult.OnCooldown);
                            return PlayResult.OnCooldown;
                        }
                    }
                }
            }

            // Duplicate suppression
            if (!allowDuplicate)
            {
                lock (_gate)
                {
                    if (_recentEvents.TryGetValue(eventId, out var lastTime))
                    {
                        if ((DateTime.UtcNow - lastTime) < _duplicateSuppressionWindow)
                        {
                            AudioDiagnostics.CueSkipped(cue.CueKey, PlayResult.DuplicateSuppressed);
                            return PlayResult.DuplicateSuppressed;
                        }
                    }
                }
            }

            // Resolve asset path
            var assetPath = ResolveAssetPath(cue.RelativeAssetPath);
            if (assetPath == null)
            {
                AudioDiagnostics.CueSkipped(cue.CueKey, PlayResult.MissingAsset);
                return PlayResult.MissingAsset;
            }

            // Max concurrent check
            if (cue.MaxConcurrent > 0)
            {
                // Counts every live voice for this cue, fading ones included; with MaxConcurrent 2
                // and two voices of the cue still present, a third request returns
                // VoiceLimitReached. A MaxConcurrent of zero or less disables this cap.
                int currentCount;
                lock (_gate)
                {
                    currentCount = _voices.Values.Count(v => v.Cue?.CueKey == cue.CueKey);
                }
                if (currentCount >= cue.MaxConcurrent)
                {
                    AudioDiagnostics.CueSkipped(cue.CueKey, PlayResult.VoiceLimitReached);
                    return PlayResult.VoiceLimitReached;
                }
            }

            // Voice stealing if at capacity
            EnsureVoiceCapacity(cue.Priority, out var stolenVoiceId);

            // Create playback voice
            var voiceId = Guid.NewGuid().ToString("N");
            // Both event handlers capture this voice's ID, so when playback ends or fails the
            // handler removes and disposes only this voice's own entry.
            var voice = new PlaybackVoice(voiceId, cue, cue.Category, cue.Priority, false);
            voice.PlaybackEnded += (s, e) =>
            {
                RemoveVoice(voiceId);
            };
            voice.PlaybackFailed += (s, e) =>
            {
                RemoveVoice(voiceId);
                AudioDiagnostics.CueSkipped(cue.CueKey, PlayResult.Failed, "playback failed");
            };

            // Gain is the mixer's effective gain for the category times the cue volume; a category
            // gain of 0.5 and a cue volume of 0.8 give 0.4.
            var effectiveGain = _mixer.GetEffectiveGain(cue.Category) * cue.Volume;
            var opened = voice.OpenAndPlay(assetPath, effectiveGain);

            // A voice that cannot open is disposed here and never enters the table, and no
            // cooldown or duplicate stamp is written, so the next request can retry at once.
            if (!opened)
            {
                voice.Dispose();
                AudioDiagnostics.CueSkipped(cue.CueKey, PlayResult.MissingAsset);
                return PlayResult.MissingAsset;
            }

            // Track voice
            lock (_gate)
            {
                // The voice and its cooldown and duplicate timestamps are recorded in one locked
                // step, only after playback has begun.
                _voices[voiceId] = voice;
                if (cue.CooldownSeconds > 0)
                    _cooldowns[cue.CueKey] = DateTime.UtcNow;
                if (!allowDuplicate)
                    _recentEvents[eventId] = DateTime.UtcNow;
            }

            AudioDiagnostics.CueStarted(cue.CueKey, cue.Category, cue.Priority, voiceId);
            AudioDiagnostics.ActiveVoices = _voices.Count;

            return PlayResult.Started;
        }

        /// <summary>
        /// Unlike the one-shot path, this skips duplicate suppression, the per-cue cap and voice
        /// stealing. It checks only the cooldown, fades out any previous loop for the same cue key,
        /// starts the new voice and replaces the loop entry.
        /// </summary>
        private PlayResult PlayLoopInternal(AudioCue cue, string eventId, double crossfadeSeconds)
        {
            // Cooldown check
            if (cue.CooldownSeconds > 0)
            {
                lock (_gate)
                {
                    if (_cooldowns.TryGetValue(cue.CueKey, out var lastPlayed))
                    {
                        if ((DateTime.UtcNow - lastPlayed).TotalSeconds < cue.CooldownSeconds)
                        {
                            AudioDiagnostics.CueSkipped(cue.CueKey, PlayResult.OnCooldown);
                            return PlayResult.OnCooldown;
                        }
                    }
                }
            }

            // If there's already an active loop for this cue, fade out the old voice
            string? oldVoiceId = null;
            lock (_gate)
            {
                // The old voice fades to silence over the crossfade time with stop-on-complete
                // set; it is not removed from the table here.
                if (_activeLoops.TryGetValue(cue.CueKey, out oldVoiceId) && _voices.TryGetValue(oldVoiceId, out var oldVoice))
                {
                    oldVoice.FadeTo(0, crossfadeSeconds, stopOnComplete: true);
                }
            }

            // Start new loop
            // Each loop voice has its own id, so the old voice ending after a crossfade removes
            // only itself (RemoveVoice also clears its loop entry).
            var voiceId = Guid.NewGuid().ToString("N");
            var voice = new PlaybackVoice(voiceId, cue, cue.Category, cue.Priority, isLooping: true);
            voice.PlaybackEnded += (s, e) =>
            {
                RemoveVoice(voiceId);
            };
            voice.PlaybackFailed += (s, e) =>
            {
                RemoveVoice(voiceId);
                AudioDiagnostics.CueSkipped(cue.CueKey, PlayResult.Failed, "loop playback failed");
            };

            var assetPath = ResolveAssetPath(cue.RelativeAssetPath);
            var effectiveGain = _mixer.GetEffectiveGain(cue.Category) * cue.Volume;

            // A crossfade happens only when a loop entry existed for this cue and the time is
            // positive. With a 1-second crossfade, the new voice opens at gain 0 and rises to the
            // effective gain while the old one falls to 0 over the same second. Otherwise the new
            // voice starts directly at the full effective gain.
            if (crossfadeSeconds > 0 && oldVoiceId != null)
            {
                // Start at 0 and fade in
                if (!voice.OpenAndPlay(assetPath ?? string.Empty, 0))
                {
                    voice.Dispose();
                    AudioDiagnostics.CueSkipped(cue.CueKey, PlayResult.MissingAsset);
                    return PlayResult.MissingAsset;
                }
                voice.FadeTo(effectiveGain, crossfadeSeconds);
            }
            else
            {
                var opened = voice.OpenAndPlay(assetPath ?? string.Empty, effectiveGain);
                if (!opened)
                {
                    voice.Dispose();
                    AudioDiagnostics.CueSkipped(cue.CueKey, PlayResult.MissingAsset);
                    return PlayResult.MissingAsset;
                }
            }

            // Writing the new voice ID into the loop entry makes it the voice that StopLoop and
            // later PlayLoop calls act on.
            lock (_gate)
            {
                _voices[voiceId] = voice;
                _activeLoops[cue.CueKey] = voiceId;
                if (cue.CooldownSeconds > 0)
                    _cooldowns[cue.CueKey] = DateTime.UtcNow;
            }

            AudioDiagnostics.CueStarted(cue.CueKey, cue.Category, cue.Priority, voiceId);
            AudioDiagnostics.ActiveVoices = _voices.Count;

            return PlayResult.Started;
        }

        /// <summary>
        /// If at max voices, steal the lowest-priority voice to make room.
        /// </summary>
        private void EnsureVoiceCapacity(int incomingPriority, out string? stolenVoiceId)
        {
            // Stealing happens only when the table is at or above the limit, and only a non-fading
            // voice with strictly lower priority than the incoming one can be chosen. With
            // priorities 3, 1 and 1 and an incoming priority of 2, the first priority-1 voice met
            // in enumeration wins, because a later equal priority does not pass the strict
            // comparison.
            stolenVoiceId = null;

            lock (_gate)
            {
                if (_voices.Count < _maxConcurrentVoices)
                    return;

                // Find the lowest-priority, non-fading voice
                string? worstVoiceId = null;
                int worstPriority = int.MaxValue;

                foreach (var (id, voice) in _voices)
                {
                    if (voice.IsFading) continue; // Don't steal fading voices
                    if (voice.Priority < incomingPriority && voice.Priority < worstPriority)
                    {
                        worstPriority = voice.Priority;
                        worstVoiceId = id;
                    }
                }

                // If nothing qualifies, the method returns without stealing, and the caller still
                // goes on to start the new voice.
                if (worstVoiceId == null) return; // no lower-priority voice to steal

                stolenVoiceId = worstVoiceId;

                if (_voices.TryGetValue(worstVoiceId, out var stolenVoice))
                {
                    // The chosen voice fades out over 0.2 seconds with stop-on-complete set; it is
                    // not removed from the table here.
                    stolenVoice.FadeTo(0, 0.2, stopOnComplete: true);
                    AudioDiagnostics.VoiceStolen(
                        stolenVoice.Cue?.CueKey ?? "unknown",
                        worstVoiceId,
                        "incoming",
                        Guid.NewGuid().ToString("N"));
                }
            }
        }

        /// <summary>
        /// Called from the voice end and failure handlers. A loop entry is cleared only if it still
        /// points at this voice ID, so a replaced loop's old voice leaves the new entry alone.
        /// </summary>
        private void RemoveVoice(string voiceId)
        {
            PlaybackVoice? voice;
            lock (_gate)
            {
                _voices.Remove(voiceId, out voice);

                // Also remove from active loops if this was a loop
                var loopKey = _activeLoops.FirstOrDefault(kvp => kvp.Value == voiceId).Key;
                if (loopKey != null)
                    _activeLoops.Remove(loopKey);
            }

            // The ended or failed voice is disposed so its player releases the clip.
            voice?.Dispose();
            AudioDiagnostics.ActiveVoices = _voices.Count;
        }

        /// <summary>
        /// Runs every 200 ms on the dispatcher thread. It drops cooldown stamps older than 30
        /// seconds and duplicate stamps older than the 0.5-second window, then refreshes the
        /// reported voice count.
        /// </summary>
        private void OnMaintenanceTick(object? sender, EventArgs e)
        {
            if (_disposed) return;

            var now = DateTime.UtcNow;
            lock (_gate)
            {
                // Clean expired cooldowns
                var expired = _cooldowns
                    .Where(kvp => (now - kvp.Value).TotalSeconds > 30)
                    .Select(kvp => kvp.Key)
                    .ToList();
                foreach (var key in expired)
                    _cooldowns.Remove(key);

                // Clean expired duplicate detection entries
                var expiredEvents = _recentEvents
                    .Where(kvp => (now - kvp.Value) > _duplicateSuppressionWindow)
                    .Select(kvp => kvp.Key)
                    .ToList();
                foreach (var key in expiredEvents)
                    _recentEvents.Remove(key);
            }

            lock (_gate)
            {
                AudioDiagnostics.ActiveVoices = _voices.Count;
            }
        }

        /// <summary>
        /// A snapshot of the voices is taken under the lock, and each gain is recomputed outside
        /// it. A zero-length FadeTo applies the new gain at once. Fading voices are skipped, so a
        /// mixer change does not cut into a crossfade, a stop fade or a steal fade.
        /// </summary>
        private void OnMixerChanged(object? sender, EventArgs e)
        {
            // Update all active voice gains
            List<PlaybackVoice> voices;
            lock (_gate)
            {
                voices = _voices.Values.ToList();
            }

            foreach (var voice in voices)
            {
                if (voice.Cue != null)
                {
                    var effectiveGain = _mixer.GetEffectiveGain(voice.Cue.Category) * voice.Cue.Volume;
                    lock (_gate)
                    {
                        if (!voice.IsFading)
                        {
                            try { voice.FadeTo(effectiveGain, 0, stopOnComplete: false); } catch { }
                        }
                    }
                }
            }
        }

        // ---------- Public Settings Roundtrip ----------

        /// <summary>
        /// Apply saved settings from persisted options to the engine.
        /// </summary>
        public void ApplySettings(
            bool isEnabled,
            double masterVolume,
            bool masterMuted,
            IReadOnlyList<(AudioCategory Category, double Volume, bool Muted)> categories,
            string? outputDeviceId)
        {
            // Going through the IsEnabled property means applying a disabled setting also stops
            // every active voice; the output device is changed and reported only when an ID is
            // supplied.
            IsEnabled = isEnabled;
            _mixer.MasterVolume = masterVolume;
            _mixer.MasterMuted = masterMuted;
            _mixer.ApplySnapshot(categories);

            if (outputDeviceId != null)
            {
                _deviceManager.SelectedDeviceId = outputDeviceId;
                AudioDiagnostics.DeviceChanged(outputDeviceId, _deviceManager.SelectedDeviceName);
            }
        }

        /// <summary>
        /// Capture current settings state for persistence.
        /// </summary>
        public (bool IsEnabled, double MasterVolume, bool MasterMuted, IReadOnlyList<(AudioCategory, double, bool)> Categories, string? OutputDeviceId) CaptureSettings()
        {
            // The category snapshot is copied into a list, and the tuple's order matches
            // ApplySettings' parameters, so a captured value can be passed back in unchanged.
            lock (_gate)
            {
                var categories = _mixer.GetSnapshot().ToList();
                return (_isEnabled, _mixer.MasterVolume, _mixer.MasterMuted, categories, _deviceManager.SelectedDeviceId);
            }
        }
    }
}

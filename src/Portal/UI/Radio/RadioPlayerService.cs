/*
 * Plays internet radio streams through LibVLC and keeps the station lists, favorites and settings
 * that go with them. Play stops the old media, sets Connecting, opens a new Media and arms a
 * 10-second start timeout; engine callbacks then move the state through Buffering, Playing, Paused
 * and Stopped and raise StateChanged. Engine errors and start timeouts both go to
 * HandleEngineError, which schedules up to two delayed retries on a background task before raising
 * ErrorOccurred. State, station, media, metadata, volume and mute fields are read and written
 * under _sync, and the engine is called outside it. When Server holds a catalogue, favorites and
 * station lists come from it; otherwise they come from JSON files under the local application data
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LibVLCSharp.Shared;

namespace Portal.UI.Radio;

/// <summary>
/// VLC-backed playback service for internet radio streams. Supports predefined
/// and custom stations, persistent favorites, volume/mute, asynchronous
/// reconnection on engine errors, and live ICY metadata extraction.
/// </summary>
public sealed class RadioPlayerService : IDisposable
{
    public event EventHandler<RadioStateChangedEventArgs>? StateChanged;

    /// <summary>Raised when the stream's ICY metadata (title/artist/…) changes.</summary>
    public event EventHandler<RadioNowPlaying>? MetadataChanged;

    /// <summary>
    /// Raised only on user-visible playback problems (unreachable stream, engine
    /// failure). For connection losses raised mid-session, retries run silently
    /// and this event fires once if all attempts are exhausted.
    /// </summary>
    public event EventHandler<string>? ErrorOccurred;

    /// <summary>
    /// Retries allowed per run of failures; the counter goes back to zero on the engine's Playing
    /// event and on each Play call.
    /// </summary>
    private const int MaxReconnectAttempts = 2;
    /// <summary>
    /// Static, so the native library is initialized once per process, however many services are
    /// created.
    /// </summary>
    private static bool _engineInitialized;
    private static readonly object EngineInitLock = new();
    /// <summary>
    /// Guards the state, station, media, metadata, volume and mute fields; events and engine calls
    /// are made after it is released.
    /// </summary>
    private readonly object _sync = new();
    private readonly string _engineError = string.Empty;

    /// <summary>
    /// Server-backed state. When it holds a catalogue, it is used in place of
    /// the local JSON files.
    /// </summary>
    public RadioServerState? Server { get; set; }
    private readonly LibVLC? _libvlc;
    private readonly MediaPlayer? _player;
    private RadioStation? _currentStation;
    private Media? _currentMedia;
    private RadioPlaybackState _state;
    private bool _muted;
    /// <summary>
    /// Counts failures since the last successful start; HandleEngineError reads and increments it
    /// to pick between retry and give-up.
    /// </summary>
    private int _reconnectAttempts;
    private CancellationTokenSource? _reconnectCts;
    private CancellationTokenSource? _playbackTimeoutCts;
    private RadioNowPlaying _nowPlaying = new();
    /// <summary>
    /// Environment.TickCount64 milliseconds at the last metadata refresh driven by TimeChanged.
    /// </summary>
    private long _lastMetadataRefreshTicks;
    // Volume and last station are loaded from persisted settings at the
    // end of construction (LoadSettings).
    private double _volume = 0.5;
    private string _lastStationId = string.Empty;
    /// <summary>
    /// Starts true so that a Stopped event from the engine before any Play is reported as Stopped;
    /// Play clears it and Stop and Dispose set it.
    /// </summary>
    private bool _userStopped = true;
    private bool _disposed;
    /// <summary>
    /// Stays null until LoadSettings finds a stored window or SaveWindowPlacement runs.
    /// </summary>
    private RadioWindowPlacement _windowPlacement;
    private static readonly TimeSpan PlaybackStartTimeout = TimeSpan.FromSeconds(10);

    private readonly List<RadioStation> _favorites = new();
    private readonly List<RadioStation> _customStations = new();

    public RadioPlayerService()
    {
        try
        {
            EnsureEngineInitialized();
            _libvlc = new LibVLC("--no-video", "--quiet", "--intf", "dummy");
            _player = new MediaPlayer(_libvlc) { EnableHardwareDecoding = false };

            _player.Opening += (_, _) => SetState(RadioPlaybackState.Connecting);
            // Cache is the fill percentage: at 100 a Connecting or Buffering state turns into
            // Playing, and below 100 each update is sent as detail, for example Cache 42.5 gives
            // "42.5%". The detail forces an event even while the state stays Buffering.
            _player.Buffering += (_, e) =>
            {
                if (e.Cache >= 100f)
                {
                    if (State == RadioPlaybackState.Buffering ||
                        State == RadioPlaybackState.Connecting)
                    {
                        SetState(RadioPlaybackState.Playing);
                    }
                }
                else if (State is RadioPlaybackState.Connecting or RadioPlaybackState.Buffering)
                {
                    SetState(RadioPlaybackState.Buffering, $"{e.Cache}%");
                }
            };
            _player.Playing += (_, _) =>
            {
                // A stream that starts again gets its full retry budget the next time it drops.
                Interlocked.Exchange(ref _reconnectAttempts, 0);
                CancelPlaybackTimeout();
                SetState(RadioPlaybackState.Playing);
                RefreshMetadata();
            };
            _player.Paused += (_, _) => SetState(RadioPlaybackState.Paused);
            _player.Stopped += (_, _) =>
            {
                // After a user stop the engine's Stopped event is always reported. Otherwise it is
                // ignored while connecting, buffering or in Error, so an engine stop during a
                // retry does not hide the retry notice or the error.
                if (_userStopped)
                {
                    SetState(RadioPlaybackState.Stopped);
                }
                else if (State is not (RadioPlaybackState.Connecting
                    or RadioPlaybackState.Buffering or RadioPlaybackState.Error))
                {
                    SetState(RadioPlaybackState.Stopped);
                }
            };
            _player.EncounteredError += (_, _) => HandleEngineError("The stream could not be played.");
            _player.TimeChanged += (_, _) =>
            {
                if (State != RadioPlaybackState.Playing)
                {
                    return;
                }

                // Refresh ICY title at most every 5 seconds.
                var now = Environment.TickCount64;
                var last = Interlocked.Read(ref _lastMetadataRefreshTicks);
                // TimeChanged fires often. Example: last refresh at 10000 and now 13000 gives
                // 3000, under 5000, so nothing is read.
                if (now - last < 5_000)
                {
                    return;
                }

                Interlocked.Exchange(ref _lastMetadataRefreshTicks, now);
                RefreshMetadata();
            };
        }
        catch (Exception ex)
        {
            // With both engine fields null, IsAvailable is false and Play reports this message
            // instead of playing.
            _engineError = "Radio engine unavailable: " + ex.Message;
            _libvlc = null;
            _player = null;
        }

        // Custom stations must be loaded before favorites so that favorite ids naming custom
        // stations can be resolved.
        LoadSettings();
        LoadCustomStations();
        LoadFavorites();
    }

    public bool IsAvailable => _player is not null;
    public string EngineError => _engineError;

    public RadioPlaybackState State
    {
        get { lock (_sync) return _state; }
    }

    public bool IsPlaying => State == RadioPlaybackState.Playing;
    public bool IsBuffering => State is RadioPlaybackState.Connecting or RadioPlaybackState.Buffering;

    public RadioStation? CurrentStation
    {
        get { lock (_sync) return _currentStation; }
    }

    public RadioNowPlaying NowPlaying
    {
        get { lock (_sync) return _nowPlaying; }
    }

    /// <summary>
    /// The station id loaded from the persisted settings.
    /// </summary>
    public string LastStationId
    {
        get { lock (_sync) return _lastStationId; }
    }

    public double Volume
    {
        get { lock (_sync) return _volume; }
        set
        {
            // Stored as 0 to 1 and sent to VLC as 0 to 100: 1.7 becomes 100, and 0.456 becomes 46.
            // Math.Round uses banker's rounding by default, so 0.125 gives 12, not 13.
            var clamped = Math.Clamp(value, 0, 1);
            lock (_sync) _volume = clamped;
            if (_player is not null)
            {
                _player.Volume = (int)Math.Round(clamped * 100);
            }
        }
    }

    public bool IsMuted
    {
        get { lock (_sync) return _muted; }
        set
        {
            lock (_sync) _muted = value;
            if (_player is not null)
            {
                _player.Mute = value;
            }
        }
    }

    public IReadOnlyList<RadioStation> Favorites
    {
        get
        {
            // Server is read once into a local, and the catalogue test uses that snapshot.
            var server = Server;
            if (server is { HasServerCatalogue: true })
            {
                return Server.Stations.Where(s => s.IsFavorite).ToList();
            }

            lock (_sync)
            {
                // Returns a copy, so callers can enumerate it without holding the lock.
                return _favorites.ToList();
            }
        }
    }

    public IReadOnlyList<RadioStation> CustomStations
    {
        get
        {
            var server = Server;
            if (server is { HasServerCatalogue: true })
            {
                return Server.CustomStations.ToList();
            }

            lock (_sync)
            {
                return _customStations.ToList();
            }
        }
    }

    public static IReadOnlyList<RadioStation> PredefinedStations => StationRegistry.PredefinedStations;

    public IReadOnlyList<RadioStation> AllStations
    {
        get
        {
            var server = Server;
            if (server is { HasServerCatalogue: true })
            {
                // Server mode uses the server's stations plus its custom stations; local mode uses
                // the registry's predefined stations plus the local custom list.
                return Server.Stations.Concat(Server.CustomStations).ToList();
            }

            lock (_sync)
            {
                return StationRegistry.PredefinedStations.Concat(_customStations).ToList();
            }
        }
    }

    public void Play(RadioStation station)
    {
        if (station is null)
        {
            return;
        }

        if (_player is null)
        {
            ReportError(_engineError);
            return;
        }

        // The old media is stopped and disposed without a Stopped event, so listeners see
        // Connecting next rather than Stopped and then Connecting.
        StopInternal(notify: false);
        // A retry or timeout still pending for the previous station is cancelled so it cannot
        // restart or fail the new one.
        CancelReconnect();
        CancelPlaybackTimeout();
        lock (_sync)
        {
            _currentStation = station;
            _userStopped = false;
            _reconnectAttempts = 0;
            // Metadata is reset to the station's own name and genre until the stream's metadata
            // arrives. No MetadataChanged event is raised here.
            _nowPlaying = new RadioNowPlaying { StationName = station.Name, Genre = station.Genre };
        }

        // Connecting is set before the media is opened, because StartMedia can fail synchronously
        // and move the state to a retry or to Error.
        SetState(RadioPlaybackState.Connecting);
        StartMedia(station);
        StartPlaybackTimeout(station);
    }

    /// <summary>
    /// Reports an engine error if the station has not started playing within
    /// <see cref="PlaybackStartTimeout"/>.
    /// </summary>
    private void StartPlaybackTimeout(RadioStation station)
    {
        // A timeout still pending (Play's, after a synchronous StartMedia failure) is cancelled
        // so only the newest one can report.
        CancelPlaybackTimeout();
        var timeoutCts = new CancellationTokenSource();
        _playbackTimeoutCts = timeoutCts;

        _ = Task.Run(async () =>
        {
            try
            {
                // The wait ends early with OperationCanceledException when CancelPlaybackTimeout
                // cancels this source.
                await Task.Delay(PlaybackStartTimeout, timeoutCts.Token)
                    .ConfigureAwait(false);
                if (timeoutCts.IsCancellationRequested)
                {
                    return;
                }

                // A timeout only counts if the user has not stopped, the same station is still
                // current, and the state is still Connecting or Buffering. A stalled start then
                // goes through the same retry path as an engine error.
                if (!_userStopped
                    && CurrentStation?.Id == station.Id
                    && State is RadioPlaybackState.Connecting or RadioPlaybackState.Buffering)
                {
                    HandleEngineError("The stream did not start in time.");
                }
            }
            catch (OperationCanceledException)
            {
                // Cancelled: playback started, user stopped, or a new station was chosen.
            }
        });
    }

    private void CancelPlaybackTimeout()
    {
        CancellationTokenSource? cts;
        lock (_sync)
        {
            // The source is swapped out under the lock and cancelled outside it, so only one
            // caller can cancel and dispose a given source.
            cts = _playbackTimeoutCts;
            _playbackTimeoutCts = null;
        }

        if (cts is not null)
        {
            try { cts.Cancel(); } catch { }
            try { cts.Dispose(); } catch { }
        }
    }

    private void StartMedia(RadioStation station)
    {
        if (_player is null)
        {
            return;
        }

        try
        {
            // An invalid StreamUrl makes the Uri constructor throw, which lands in the catch below
            // as "Could not open the stream".
            var media = new Media(_libvlc!, new Uri(station.StreamUrl));
            // Metadata changes on this media trigger a refresh; stream metadata can change while
            // the media stays open.
            media.MetaChanged += (_, _) => RefreshMetadata();
            Media? previous;
            lock (_sync)
            {
                // The new media is published before the old one is disposed, so RefreshMetadata
                // never picks up an instance that is being disposed through _currentMedia.
                previous = _currentMedia;
                _currentMedia = media;
            }

            previous?.Dispose();
            if (!_player.Play(media))
            {
                HandleEngineError("The radio engine refused to start playback.");
            }
        }
        catch (Exception ex)
        {
            HandleEngineError("Could not open the stream: " + ex.Message);
        }
    }

    public void Stop()
    {
        // Set first, so the engine's Stopped event and any pending retry or timeout task see a
        // user stop.
        _userStopped = true;
        CancelReconnect();
        CancelPlaybackTimeout();
        StopInternal(notify: true);
    }

    /// <summary>
    /// Stops the engine and disposes the current media. notify is false when called from Play and
    /// Dispose, which set their own state.
    /// </summary>
    private void StopInternal(bool notify)
    {
        if (_player is not null)
        {
            try
            {
                _player.Stop();
            }
            catch
            {
                // Ignore – the engine may already be idle.
            }
        }

        Media? media;
        lock (_sync)
        {
            media = _currentMedia;
            _currentMedia = null;
        }

        try
        {
            media?.Dispose();
        }
        catch
        {
            // Ignore disposal errors from the native engine.
        }

        if (notify)
        {
            SetState(RadioPlaybackState.Stopped);
        }
    }

    public void Pause()
    {
        // Only a playing stream can be paused; the call does nothing in all other states.
        if (_player is null || State != RadioPlaybackState.Playing)
        {
            return;
        }

        try
        {
            _player.Pause();
            // Set directly as well as by the Paused event. SetState ignores the second call
            // because the state is unchanged and no detail is given.
            SetState(RadioPlaybackState.Paused);
        }
        catch (Exception ex)
        {
            ReportError("Could not pause: " + ex.Message);
        }
    }

    public void Resume()
    {
        var station = CurrentStation;
        if (station is null)
        {
            return;
        }

        if (State == RadioPlaybackState.Paused)
        {
            // Live streams cannot genuinely resume; restart the station.
            Play(station);
        }
    }

    public void TogglePause()
    {
        if (State == RadioPlaybackState.Playing)
        {
            Pause();
        }
        else if (State == RadioPlaybackState.Paused)
        {
            Resume();
        }
    }

    public void ToggleMute()
    {
        IsMuted = !IsMuted;
    }

    public void Reconnect()
    {
        var station = CurrentStation;
        if (station is not null)
        {
            Play(station);
        }
    }

    /// <summary>
    /// Decides between giving up and retrying. With MaxReconnectAttempts 2, the first failure reads
    /// attempt 0 and shows "retry 1 of 2", the second reads 1 and shows "retry 2 of 2", and the
    /// third reads 2 and reports the final error.
    /// </summary>
    private void HandleEngineError(string message)
    {
        RadioStation? station;
        CancelPlaybackTimeout();

        int attempt;
        lock (_sync)
        {
            station = _currentStation;
            attempt = _reconnectAttempts;
            _reconnectAttempts++;
        }

        // An error after a user stop, or with no station, is reported at once with no retry.
        if (_userStopped || station is null)
        {
            SetState(RadioPlaybackState.Error, message);
            ReportError(message);
            return;
        }

        if (attempt >= MaxReconnectAttempts)
        {
            SetState(RadioPlaybackState.Error, message);
            ReportError(message + " The station may be offline. No further retries.");
            return;
        }

        SetState(RadioPlaybackState.Connecting,
            $"Connection lost — retry {attempt + 1} of {MaxReconnectAttempts}.");
        CancelReconnect();

        var cts = new CancellationTokenSource();
        _reconnectCts = cts;
        _ = Task.Run(async () =>
        {
            try
            {
                // The retry waits 2 seconds. A Play, Stop or newer error cancels it through
                // CancelReconnect.
                await Task.Delay(TimeSpan.FromSeconds(2), cts.Token).ConfigureAwait(false);
                if (cts.IsCancellationRequested)
                {
                    return;
                }

                // Restarts only if the user has not stopped and the station has not changed during
                // the wait; each retry arms its own start timeout.
                if (!_userStopped && CurrentStation?.Id == station.Id)
                {
                    StartMedia(station);
                    StartPlaybackTimeout(station);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancelled by a new play/stop request.
            }
        });
    }

    private void CancelReconnect()
    {
        CancellationTokenSource? cts;
        lock (_sync)
        {
            cts = _reconnectCts;
            _reconnectCts = null;
        }

        if (cts is not null)
        {
            try
            {
                cts.Cancel();
            }
            catch
            {
                // Ignore.
            }

            try
            {
                cts.Dispose();
            }
            catch
            {
                // Ignore.
            }
        }
    }

    /// <summary>
    /// Builds a RadioNowPlaying from the current media's metadata and raises MetadataChanged only
    /// when a field differs from the stored value. It is called from the Playing event, the
    /// throttled TimeChanged handler and the media's MetaChanged event.
    /// </summary>
    private void RefreshMetadata()
    {
        // Capture state and station under the lock, then do the potentially
        // expensive native libvlc metadata calls outside it.
        RadioStation? station;
        Media? media;
        lock (_sync)
        {
            media = _currentMedia;
            station = _currentStation;
        }

        if (media is null)
        {
            return;
        }

        // For internet radio the now-playing line is usually "Artist - Song";
        // split it into artist and title.
        string Read(LibVLCSharp.Shared.MetadataType type)
        {
            // A failing native read counts as empty, so one bad field does not stop the others
            // from being read.
            try { return media!.Meta(type) ?? string.Empty; }
            catch { return string.Empty; }
        }

        var rawTitle = Read(LibVLCSharp.Shared.MetadataType.Title);
        var artist = Read(LibVLCSharp.Shared.MetadataType.Artist);
        var album = Read(LibVLCSharp.Shared.MetadataType.Album);
        var rawGenre = Read(LibVLCSharp.Shared.MetadataType.Genre);
        var nowPlaying = Read(LibVLCSharp.Shared.MetadataType.NowPlaying);
        var stationName = station?.Name ?? string.Empty;

        // A now-playing line that only echoes the station name carries no track info.
        if (!string.IsNullOrWhiteSpace(nowPlaying)
            && !string.Equals(nowPlaying, stationName, StringComparison.OrdinalIgnoreCase))
        {
            var split = nowPlaying.IndexOf(" - ", StringComparison.Ordinal);
            // Example: "Foo - Bar" splits at index 3 into artist "Foo" and title "Bar". A line
            // with no separator, or one that starts with " - " (index 0), becomes the title alone
            // with no artist.
            if (split > 0)
            {
                artist = nowPlaying[..split].Trim();
                rawTitle = nowPlaying[(split + 3)..].Trim();
            }
            else
            {
                rawTitle = nowPlaying.Trim();
                artist = string.Empty;
            }
        }
        else if (string.Equals(rawTitle, stationName, StringComparison.OrdinalIgnoreCase))
        {
            rawTitle = string.Empty;
            artist = string.Empty;
        }

        var nowPlayingValue = new RadioNowPlaying
        {
            Title = rawTitle,
            Artist = artist,
            Album = album,
            Genre = !string.IsNullOrWhiteSpace(rawGenre) ? rawGenre : station?.Genre ?? string.Empty,
            StationName = station?.Name ?? string.Empty
        };

        bool changed;
        lock (_sync)
        {
            // Compares each field, because RadioNowPlaying is a class and a new instance is never
            // reference-equal to the stored one.
            changed =
                nowPlayingValue.Title != _nowPlaying.Title ||
                nowPlayingValue.Artist != _nowPlaying.Artist ||
                nowPlayingValue.Album != _nowPlaying.Album ||
                nowPlayingValue.Genre != _nowPlaying.Genre ||
                nowPlayingValue.StationName != _nowPlaying.StationName;
            _nowPlaying = nowPlayingValue;
        }

        if (changed)
        {
            MetadataChanged?.Invoke(this, nowPlayingValue);
        }
    }

    private void SetState(RadioPlaybackState state, string? detail = null)
    {
        bool changed;
        lock (_sync)
        {
            changed = _state != state;
            _state = state;
        }

        // A non-null detail raises the event even when the state is unchanged. Buffering at 30%
        // and then at 60% gives two events, while two plain Playing calls give one.
        if (changed || detail is not null)
        {
            StateChanged?.Invoke(this, new RadioStateChangedEventArgs(state, detail));
        }
    }

    private void ReportError(string message)
    {
        ErrorOccurred?.Invoke(this, message);
    }

    private static void EnsureEngineInitialized()
    {
        lock (EngineInitLock)
        {
            if (!_engineInitialized)
            {
                // Core.Initialize loads LibVLC's native libraries, and it must run before the
                // first LibVLC instance is created.
                LibVLCSharp.Shared.Core.Initialize(null);
                _engineInitialized = true;
            }
        }
    }

    public bool IsFavorite(RadioStation? station)
    {
        if (station is null)
        {
            return false;
        }

        var server = Server;
        if (server is { HasServerCatalogue: true })
        {
            // In server mode the flag on the station object is the source of truth. Locally,
            // stations are matched by Id, not by reference.
            return station.IsFavorite;
        }

        lock (_sync)
        {
            return _favorites.Any(s => s.Id == station.Id);
        }
    }

    public void AddFavorite(RadioStation station)
    {
        if (station is null)
        {
            return;
        }

        var server = Server;
        // In server mode the flag is set and the server state is asked to save; the local list and
        // file are not touched.
        if (server is { HasServerCatalogue: true })
        {
            station.IsFavorite = true;
            Server!.RequestSave();
            return;
        }

        lock (_sync)
        {
            // A station whose Id is already a favorite is ignored, so neither the list nor the
            // file changes.
            if (_favorites.Any(s => s.Id == station.Id))
            {
                return;
            }

            station.IsFavorite = true;
            _favorites.Add(station);
        }

        SaveFavorites();
    }

    public void RemoveFavorite(RadioStation station)
    {
        if (station is null)
        {
            return;
        }

        var server = Server;
        if (server is { HasServerCatalogue: true })
        {
            station.IsFavorite = false;
            Server!.RequestSave();
            return;
        }

        lock (_sync)
        {
            station.IsFavorite = false;
            // Removes every entry with this Id and rewrites the favorites file, even if none was
            // present.
            _favorites.RemoveAll(s => s.Id == station.Id);
        }

        SaveFavorites();
    }

    public bool TryAddCustomStation(string name, string url, out string error)
    {
        error = string.Empty;
        if (string.IsNullOrWhiteSpace(name))
        {
            error = "Station name is required.";
            return false;
        }

        // Stores the normalized URL form, not the text as typed.
        if (!TryValidateStreamUrl(url, out var normalized, out error))
        {
            return false;
        }

        var station = new RadioStation
        {
            Name = name.Trim(),
            Genre = "Custom",
            StreamUrl = normalized,
            IsCustom = true
        };

        lock (_sync)
        {
            _customStations.Add(station);
        }

        SaveCustomStations();
        return true;
    }

    public bool TryUpdateCustomStation(RadioStation station, string name, string url, out string error)
    {
        error = string.Empty;
        if (station is null || !station.IsCustom)
        {
            error = "Only custom stations can be edited.";
            return false;
        }

        if (string.IsNullOrWhiteSpace(name))
        {
            error = "Station name is required.";
            return false;
        }

        if (!TryValidateStreamUrl(url, out var normalized, out error))
        {
            return false;
        }

        // Edits the given instance in place and then rewrites the whole custom stations file from
        // the local list.
        lock (_sync)
        {
            station.Name = name.Trim();
            station.StreamUrl = normalized;
        }

        SaveCustomStations();
        return true;
    }

    public void RemoveCustomStation(RadioStation station)
    {
        if (station is null)
        {
            return;
        }

        lock (_sync)
        {
            // The station is also removed from favorites, so no favorite id is left pointing at a
            // station that no longer exists; both files are rewritten.
            _customStations.RemoveAll(s => s.Id == station.Id);
            _favorites.RemoveAll(s => s.Id == station.Id);
        }

        SaveCustomStations();
        SaveFavorites();
    }

    /// <summary>
    /// Validates that a URL is an absolute http or https URL with a host.
    /// </summary>
    public static bool TryValidateStreamUrl(string? url, out string normalized, out string error)
    {
        normalized = string.Empty;
        error = string.Empty;

        if (string.IsNullOrWhiteSpace(url))
        {
            error = "Stream URL is required.";
            return false;
        }

        // The input is trimmed before parsing, so surrounding spaces are accepted.
        if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri))
        {
            error = "Stream URL must be an absolute URL.";
            return false;
        }

        // Any other scheme, such as ftp or file, is rejected even when the URL is otherwise valid.
        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
        {
            error = "Stream URL must use http or https.";
            return false;
        }

        if (string.IsNullOrWhiteSpace(uri.Host))
        {
            error = "Stream URL must include a host.";
            return false;
        }

        // Uri.ToString gives the canonical form; for example, a bare host gains a trailing slash.
        normalized = uri.ToString();
        return true;
    }

    public void SaveSettings()
    {
        var settings = new RadioSettings
        {
            Volume = Volume,
            LastStationId = CurrentStation?.Id ?? LastStationId,
            IsMuted = IsMuted,
            Window = _windowPlacement
        };

        try
        {
            var path = GetSettingsPath();
            // Creates the Portal folder on first save; GetSettingsPath always includes a directory
            // part.
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, JsonSerializer.Serialize(settings));
        }
        catch
        {
            // Persistence failures are ignored.
        }
    }

    public void SaveWindowPlacement(double left, double top, double width, double height, bool alwaysOnTop)
    {
        _windowPlacement = new RadioWindowPlacement
        {
            Left = left,
            Top = top,
            Width = width,
            Height = height,
            AlwaysOnTop = alwaysOnTop
        };

        // Each placement change rewrites the whole settings file.
        SaveSettings(); // persists Window alongside volume, last station and mute
    }

    public RadioWindowPlacement GetWindowPlacement() => _windowPlacement;

    /// <summary>
    /// Leaves the defaults in place when the file is missing, unreadable or deserializes to null.
    /// Window is null when the stored JSON has no window.
    /// </summary>
    public void LoadSettings()
    {
        try
        {
            var path = GetSettingsPath();
            if (!File.Exists(path))
            {
                return;
            }

            var settings = JsonSerializer.Deserialize<RadioSettings>(File.ReadAllText(path));
            if (settings is null)
            {
                return;
            }

            Volume = settings.Volume;
            IsMuted = settings.IsMuted;
            _windowPlacement = settings.Window;
            _lastStationId = settings.LastStationId;
        }
        catch
        {
            // Ignore invalid settings and keep defaults.
        }
    }

    /// <summary>
    /// Stores only station ids. The list is copied under the lock and the file is written outside
    /// it.
    /// </summary>
    private void SaveFavorites()
    {
        try
        {
            var path = GetFavoritesPath();
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);

            List<string> ids;
            lock (_sync)
            {
                ids = _favorites.Select(s => s.Id).ToList();
            }

            File.WriteAllText(path, JsonSerializer.Serialize(ids));
        }
        catch
        {
            // Persistence failures are ignored.
        }
    }

    private void SaveCustomStations()
    {
        try
        {
            var path = GetCustomStationsPath();
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);

            List<RadioStation> stations;
            lock (_sync)
            {
                stations = _customStations.ToList();
            }

            // Writes whole station objects, not just ids, because custom stations exist only in
            // this file.
            File.WriteAllText(path, JsonSerializer.Serialize(stations));
        }
        catch
        {
            // Persistence failures are ignored.
        }
    }

    public void LoadFavorites()
    {
        try
        {
            var path = GetFavoritesPath();
            if (!File.Exists(path))
            {
                return;
            }

            var ids = JsonSerializer.Deserialize<List<string>>(File.ReadAllText(path));
            if (ids is null)
            {
                return;
            }

            // Ids are resolved against predefined and custom stations, which is why custom
            // stations are loaded first. An id with no match is dropped and disappears from the
            // file on the next save.
            var allStations = StationRegistry.PredefinedStations.Concat(_customStations).ToList();
            lock (_sync)
            {
                foreach (var id in ids)
                {
                    var station = allStations.FirstOrDefault(s => s.Id == id);
                    // Duplicate ids in the file add only one favorite, and each station that
                    // matches is flagged IsFavorite.
                    if (station is not null && !_favorites.Any(s => s.Id == id))
                    {
                        station.IsFavorite = true;
                        _favorites.Add(station);
                    }
                }
            }
        }
        catch
        {
            // Ignore invalid favorites and keep defaults.
        }
    }

    public void LoadCustomStations()
    {
        try
        {
            var path = GetCustomStationsPath();
            if (!File.Exists(path))
            {
                return;
            }

            var stations = JsonSerializer.Deserialize<List<RadioStation>>(File.ReadAllText(path));
            if (stations is null)
            {
                return;
            }

            lock (_sync)
            {
                // The list is cleared only after the file has parsed, so a corrupt file leaves the
                // current list untouched.
                _customStations.Clear();
                foreach (var station in stations)
                {
                    // A corrupted URL is kept as-is; playback reports the stream error.
                    if (TryValidateStreamUrl(station.StreamUrl, out var normalized, out _))
                    {
                        station.StreamUrl = normalized;
                    }

                    _customStations.Add(station);
                }
            }
        }
        catch
        {
            // Ignore invalid custom stations and keep defaults.
        }
    }

    /// <summary>
    /// All three files sit in a Portal folder under the user's local application data folder.
    /// </summary>
    private static string GetSettingsPath() =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Portal", "radio_settings.json");

    private static string GetFavoritesPath() =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Portal", "radio_favorites.json");

    private static string GetCustomStationsPath() =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Portal", "radio_custom.json");

    /// <summary>
    /// Can be called again with no effect. Playback is stopped and pending tasks are cancelled
    /// before the player is released, and the player is released before the LibVLC instance it was
    /// created from.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        _userStopped = true;
        CancelReconnect();
        CancelPlaybackTimeout();
        StopInternal(notify: false);
        try
        {
            _player?.Dispose();
        }
        catch
        {
            // Ignore disposal noise from the native engine.
        }

        try
        {
            _libvlc?.Dispose();
        }
        catch
        {
            // Ignore.
        }
    }
}

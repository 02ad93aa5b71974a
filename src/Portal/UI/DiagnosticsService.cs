using System.Collections.ObjectModel;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Portal.UI;

/// <summary>
/// Stores diagnostic entries in a local buffer.
/// All public methods are safe to call from any thread.
/// </summary>
public sealed class DiagnosticsService : IDisposable
{
    /// <summary>
    /// Shared process-wide instance, built on first access; callers may still construct their own
    /// buffers with other limits.
    /// </summary>
    private static readonly Lazy<DiagnosticsService> _instance =
        new(() => new DiagnosticsService(maxEntries: 500));

    public static DiagnosticsService Instance => _instance.Value;

    private readonly object _gate = new();
    private readonly ObservableCollection<DiagnosticEntry> _entries = new();
    /// <summary>
    /// Read outside the lock by the getter; writes go through the setter under the lock.
    /// </summary>
    private int _maxEntries;

    /// <summary>Creates a new instance with the specified maximum buffer size.</summary>
    public DiagnosticsService(int maxEntries = 500)
    {
        _maxEntries = maxEntries;
    }

    /// <summary>Maximum number of retained entries. Older entries are pruned when exceeded.</summary>
    public int MaxEntries
    {
        get => _maxEntries;
        set
        {
            // Zero or negative limits are ignored, so the buffer always keeps at least one entry.
            if (value > 0)
            {
                lock (_gate)
                {
                    _maxEntries = value;
                    // Shrinking the limit drops the oldest entries immediately rather than waiting
                    // for the next Record.
                    PruneLocked();
                }
            }
        }
    }

    /// <summary>Returns a snapshot of all entries, newest first.</summary>
    public IReadOnlyList<DiagnosticEntry> Entries
    {
        get
        {
            lock (_gate)
            {
                // Copies under the lock so callers can enumerate while other threads keep
                // recording.
                return _entries.OrderByDescending(e => e.Timestamp).ToList().AsReadOnly();
            }
        }
    }

    /// <summary>
    /// Records a new diagnostic entry. Safe to call from any thread.
    /// </summary>
    public void Record(
        DiagnosticSeverity severity,
        DiagnosticCategory category,
        string message,
        string? details = null,
        string? source = null)
    {
        // Blank messages are dropped silently, so no entry or event is produced for them.
        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        var entry = new DiagnosticEntry
        {
            Severity = severity,
            Category = category,
            Message = Sanitize(message) ?? string.Empty,
            Details = Sanitize(details),
            Source = Sanitize(source)
        };

        lock (_gate)
        {
            _entries.Add(entry);
            PruneLocked();
        }

        // Raised outside the lock so handlers can call back into the service without deadlocking;
        // handlers run on the recording thread.
        EntryAdded?.Invoke(this, entry);
    }

    /// <summary>Records a connection-category note.</summary>
    public void RecordConnectionFailure(string message, string? details = null, string? source = null) =>
        Record(DiagnosticSeverity.Error, DiagnosticCategory.Connection, message, details, source);

    /// <summary>Records an authentication-category note.</summary>
    public void RecordAuthenticationError(string message, string? details = null, string? source = null) =>
        Record(DiagnosticSeverity.Error, DiagnosticCategory.Authentication, message, details, source);

    /// <summary>Records a protocol-level note.</summary>
    public void RecordProtocolError(string message, string? details = null, string? source = null) =>
        Record(DiagnosticSeverity.Warning, DiagnosticCategory.Protocol, message, details, source);

    /// <summary>Records that an incoming event type is not understood.</summary>
    public void RecordUnsupportedEvent(string eventType, string? details = null, string? source = null) =>
        Record(DiagnosticSeverity.Info, DiagnosticCategory.Protocol,
            $"Unsupported event type: {eventType}", details, source);

    /// <summary>Records a UI-category exception or failure.</summary>
    public void RecordUIException(string message, Exception? ex = null, string? source = null)
    {
        // Only the exception type name is kept, never its message or stack trace, so exception
        // text cannot leak into the log.
        string? details = ex?.GetType().Name;
        Record(DiagnosticSeverity.Error, DiagnosticCategory.UI, message, details, source);
    }

    /// <summary>Records an audio-category failure.</summary>
    public void RecordAudioFailure(string message, string? details = null, string? source = null) =>
        Record(DiagnosticSeverity.Warning, DiagnosticCategory.Audio, message, details, source);

    /// <summary>Records an artwork-category failure (e.g. missing asset).</summary>
    public void RecordMissingArtwork(string assetPath, string? source = null) =>
        Record(DiagnosticSeverity.Info, DiagnosticCategory.Artwork,
            $"Missing artwork: {assetPath}", null, source);

    /// <summary>Records an update-category failure.</summary>
    public void RecordUpdateFailure(string message, string? details = null, string? source = null) =>
        Record(DiagnosticSeverity.Error, DiagnosticCategory.Update, message, details, source);

    /// <summary>Records an unexpected shutdown reason.</summary>
    public void RecordUnexpectedShutdown(string reason, string? details = null) =>
        Record(DiagnosticSeverity.Critical, DiagnosticCategory.System,
            $"Unexpected shutdown: {reason}", details);

    /// <summary>Clears all retained entries.</summary>
    public void Clear()
    {
        lock (_gate)
        {
            _entries.Clear();
        }

        // Raised outside the lock, on the caller's thread.
        Cleared?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Exports the current buffer as sanitized JSON.
    /// </summary>
    public string ExportSanitizedReport()
    {
        lock (_gate)
        {
            var entries = _entries
                .OrderByDescending(e => e.Timestamp)
                .Select(e => new
                {
                    e.Id,
                    Timestamp = e.Timestamp.ToString("o"),
                    e.Severity,
                    e.Category,
                    e.Message,
                    e.Details,
                    e.Source
                })
                .ToList();

            var report = new
            {
                ExportedAt = DateTimeOffset.UtcNow.ToString("o"),
                EntryCount = entries.Count,
                Entries = entries
            };

            // Serialization happens inside the lock so the report reflects one consistent
            // snapshot; timestamps are ISO 8601 round-trip strings.
            return JsonSerializer.Serialize(report, new JsonSerializerOptions { WriteIndented = true });
        }
    }

    /// <summary>Exports the sanitized report to the given file path.</summary>
    public void ExportSanitizedReportToFile(string filePath)
    {
        string json = ExportSanitizedReport();

        string? directory = Path.GetDirectoryName(filePath);
        // GetDirectoryName returns empty for a bare file name, which means the current directory
        // and needs no creation.
        if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        File.WriteAllText(filePath, json, Encoding.UTF8);
    }

    /// <summary>Raised when a new entry is added.</summary>
    public event EventHandler<DiagnosticEntry>? EntryAdded;

    /// <summary>Raised when the buffer is cleared.</summary>
    public event EventHandler? Cleared;

    /// <summary>
    /// Caller must hold _gate. Entries are appended in arrival order, so index 0 is the oldest.
    /// </summary>
    private void PruneLocked()
    {
        while (_entries.Count > _maxEntries)
        {
            _entries.RemoveAt(0);
        }
    }

    /// <summary>
    /// Replaces long Base64-looking tokens with a redacted marker to prevent
    /// credential or key material leaking into logs, exports, or screenshots.
    /// Conservative: only triggers on long uninterrupted Base64-alphabet spans.
    /// </summary>
    private static string? Sanitize(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return value;
        }

        // Runs of 40 or more Base64 characters with up to two '=' pads become "[REDACTED]";
        // shorter runs such as ordinary words and numbers pass through.
        return Regex.Replace(value, @"\b[A-Za-z0-9+/]{40,}={0,2}\b", "[REDACTED]");
    }

    public void Dispose()
    {
        // Dropping subscribers releases handler targets so they are not kept alive by the
        // singleton.
        EntryAdded = null;
        Cleared = null;
    }
}

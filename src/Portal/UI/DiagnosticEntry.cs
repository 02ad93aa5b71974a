namespace Portal.UI;

/// <summary>
/// One recorded diagnostic note. Text fields arrive already sanitised by <see cref="DiagnosticsService"/>.
/// </summary>
public sealed class DiagnosticEntry
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public DateTimeOffset Timestamp { get; init; } = DateTimeOffset.UtcNow;
    public DiagnosticSeverity Severity { get; init; }
    public DiagnosticCategory Category { get; init; }
    public string Message { get; init; } = string.Empty;
    public string? Details { get; init; }
    public string? Source { get; init; }
}

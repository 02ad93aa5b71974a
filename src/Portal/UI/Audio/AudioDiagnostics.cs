using System.Diagnostics;

namespace Portal.UI.Audio;

/// <summary>
/// Reports what the audio engine does. Failures and device changes go to
/// <see cref="DiagnosticsService"/>; routine starts, skips and steals go to the trace output.
/// Cue reports are dropped while the engine is disabled; a device change is always recorded.
/// </summary>
public static class AudioDiagnostics
{
    private const string Source = "AudioEngine";

    public static bool IsEnabled { get; set; }

    public static int ActiveVoices { get; set; }

    public static void CueStarted(string cueKey, AudioCategory category, int priority, string voiceId)
    {
        if (IsEnabled)
            Trace.WriteLine($"Audio: started {cueKey} ({category}, priority {priority}) as voice {voiceId}; {ActiveVoices} active");
    }

    public static void CueSkipped(string cueKey, PlayResult result, string? reason = null)
    {
        if (!IsEnabled)
            return;
        if (result is PlayResult.MissingAsset or PlayResult.Failed)
            DiagnosticsService.Instance.RecordAudioFailure($"Audio cue {cueKey} not played: {result}", reason, Source);
        else
            Trace.WriteLine($"Audio: skipped {cueKey}: {result}");
    }

    public static void VoiceStolen(string cueKey, string voiceId, string reason, string correlationId)
    {
        if (IsEnabled)
            Trace.WriteLine($"Audio: voice {voiceId} ({cueKey}) stolen by {reason} [{correlationId}]");
    }

    public static void DeviceChanged(string deviceId, string deviceName)
    {
        DiagnosticsService.Instance.Record(DiagnosticSeverity.Info, DiagnosticCategory.Audio,
            $"Audio output device: {deviceName}", deviceId, Source);
    }

    public static void Shutdown()
    {
        ActiveVoices = 0;
        IsEnabled = false;
    }
}

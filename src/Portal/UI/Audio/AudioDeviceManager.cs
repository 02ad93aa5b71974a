namespace Portal.UI.Audio;

/// <summary>
/// Remembers the chosen output device. A null or empty id means the system default device.
/// </summary>
public sealed class AudioDeviceManager
{
    public string? SelectedDeviceId { get; set; }

    public string SelectedDeviceName =>
        string.IsNullOrEmpty(SelectedDeviceId) ? "System default" : SelectedDeviceId;
}

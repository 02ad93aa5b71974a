/*
 * Defines the JSON shape of the radio settings file: volume, last station, mute and the radio
 * window's placement and always-on-top flag.
 */
namespace Portal.UI.Radio;

public sealed class RadioSettings
{
    public double Volume { get; set; } = 0.5;
    public string LastStationId { get; set; } = string.Empty;
    public bool IsMuted { get; set; }
    /// <summary>
    /// No initializer, so this is null when the JSON has no window.
    /// </summary>
    public RadioWindowPlacement Window { get; set; }
}

public sealed class RadioWindowPlacement
{
    public double Left { get; set; }
    public double Top { get; set; }
    /// <summary>
    /// These sizes apply when a placement is created, or read from JSON, without its own width or
    /// height.
    /// </summary>
    public double Width { get; set; } = 820;
    public double Height { get; set; } = 560;
    public bool AlwaysOnTop { get; set; }
}

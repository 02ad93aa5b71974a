using System;

namespace Portal.UI.Radio;

/// <summary>
/// One internet radio station. Custom stations are saved whole as JSON, so every property is settable.
/// </summary>
public sealed class RadioStation
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; } = string.Empty;
    public string Genre { get; set; } = string.Empty;
    public string StreamUrl { get; set; } = string.Empty;
    public bool IsCustom { get; set; }
    public bool IsFavorite { get; set; }
}

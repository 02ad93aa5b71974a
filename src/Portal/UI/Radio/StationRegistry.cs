using System;
using System.Collections.Generic;

namespace Portal.UI.Radio;

/// <summary>
/// Stations built into the client. None are shipped; stations come from the server's catalogue
/// or are added by the user.
/// </summary>
public static class StationRegistry
{
    public static IReadOnlyList<RadioStation> PredefinedStations { get; } = Array.Empty<RadioStation>();
}

using System;
using System.Collections.Generic;
using System.Linq;
using Portal.Protocol;

namespace Portal.UI.Radio;

/// <summary>
/// The radio as the server keeps it: the station catalogue, and the player's favourites and custom
/// stations. Once a catalogue has arrived, RadioPlayerService reads its stations from here and
/// sends favourite changes back through <see cref="RequestSave"/>. The lists are swapped whole, so
/// readers on other threads always see a complete list.
/// </summary>
public sealed class RadioServerState
{
    private readonly object _gate = new();
    private HashSet<string> _favoriteIds = new(StringComparer.Ordinal);
    private IReadOnlyList<RadioStation> _stations = Array.Empty<RadioStation>();
    private IReadOnlyList<RadioStation> _customStations = Array.Empty<RadioStation>();

    /// <summary>Sends the preferences to the server; PortalBootstrap sets it.</summary>
    public Action<RadioPreferencesSetRequestPayload>? SavePreferences { get; set; }

    public bool HasServerCatalogue { get; private set; }

    public IReadOnlyList<RadioStation> Stations => _stations;

    public IReadOnlyList<RadioStation> CustomStations => _customStations;

    /// <summary>Replaces the catalogue; stations among the known favourites are marked so.</summary>
    public void ApplyCatalogue(RadioCataloguePayload payload)
    {
        lock (_gate)
        {
            _stations = (payload.Stations ?? []).Select(s => ToStation(s, isCustom: false)).ToList();
            HasServerCatalogue = true;
        }
    }

    /// <summary>Replaces the favourites and the custom stations with the server's.</summary>
    public void ApplyPreferences(RadioPreferencesPayload payload)
    {
        lock (_gate)
        {
            _favoriteIds = new HashSet<string>(payload.FavoriteStationIds ?? [], StringComparer.Ordinal);
            _customStations = (payload.CustomStations ?? []).Select(s => ToStation(s, isCustom: true)).ToList();
            foreach (var station in _stations)
                station.IsFavorite = _favoriteIds.Contains(station.Id);
        }
    }

    /// <summary>Sends the current favourite flags and custom stations to the server.</summary>
    public void RequestSave()
    {
        RadioPreferencesSetRequestPayload payload;
        lock (_gate)
        {
            var all = _stations.Concat(_customStations).ToList();
            _favoriteIds = new HashSet<string>(all.Where(s => s.IsFavorite).Select(s => s.Id), StringComparer.Ordinal);
            payload = new RadioPreferencesSetRequestPayload(
                _favoriteIds.ToList(),
                _customStations.Select(s => new RadioStationRecord(s.Id, s.Name, s.StreamUrl, s.Genre)).ToList());
        }

        SavePreferences?.Invoke(payload);
    }

    private RadioStation ToStation(RadioStationRecord record, bool isCustom) => new()
    {
        Id = record.Id,
        Name = record.Name,
        StreamUrl = record.StreamUrl,
        Genre = record.Genre ?? (isCustom ? "Custom" : string.Empty),
        IsCustom = isCustom,
        IsFavorite = _favoriteIds.Contains(record.Id)
    };
}

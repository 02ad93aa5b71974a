using System.Collections.Generic;
using System.Collections.ObjectModel;
using Portal.Protocol;

namespace Portal.State;

/// <summary>
/// The map of the current area, filled page by page from map snapshots, and the last route the
/// server worked out.
/// </summary>
public sealed class MapState : ObservableState
{
    private string? _areaId;
    private int _totalRooms;
    private IReadOnlyList<string> _routeSteps = [];
    private string? _routeMessage;

    public string? AreaId { get => _areaId; private set => Set(ref _areaId, value); }
    public int TotalRooms { get => _totalRooms; private set => Set(ref _totalRooms, value); }
    public ObservableCollection<MapRoomRecord> Rooms { get; } = new();
    /// <summary>The directions to walk, in order; empty when no route is known.</summary>
    public IReadOnlyList<string> RouteSteps { get => _routeSteps; private set => Set(ref _routeSteps, value); }
    public string? RouteMessage { get => _routeMessage; private set => Set(ref _routeMessage, value); }

    /// <summary>
    /// A page at offset 0 or of another area starts the map afresh; a later page of the same area
    /// adds its rooms, replacing any room it already holds.
    /// </summary>
    public void ApplySnapshot(MapSnapshotPayload payload)
    {
        if (payload.Offset <= 0 || payload.AreaId != _areaId)
        {
            Rooms.Clear();
        }

        AreaId = payload.AreaId;
        TotalRooms = payload.Total;
        foreach (var room in payload.Rooms ?? [])
        {
            for (var i = Rooms.Count - 1; i >= 0; i--)
            {
                if (Rooms[i].RoomId == room.RoomId)
                {
                    Rooms.RemoveAt(i);
                }
            }

            Rooms.Add(room);
        }
    }

    /// <summary>A route that was not found clears the previous one.</summary>
    public void ApplyMapRoute(MapRoutePayload payload)
    {
        RouteSteps = payload.Found ? payload.Steps ?? [] : [];
        RouteMessage = payload.Message;
    }
}

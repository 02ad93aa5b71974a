using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>Asks for a page of the map; the server answers with a map snapshot.</summary>
public sealed class MapService
{
    private readonly IWebSocketConnection _connection;

    public MapService(IWebSocketConnection connection)
    {
        _connection = connection;
    }

    public Task<Result> RequestSnapshotAsync(string? areaId, int? z, int offset, int? limit, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "map.snapshot.request", new MapSnapshotRequestPayload(areaId, z, offset, limit), ct);
}

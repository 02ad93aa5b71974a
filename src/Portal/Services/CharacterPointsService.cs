/*
 * Sends a stat-point allocation through GameRequest; the result only tells whether the request was
 * sent, and the updated stats arrive later as a character.stats event.
 */
using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>Spends unspent points on stats; the server answers with the character's stats.</summary>
public sealed class CharacterPointsService
{
    private readonly IWebSocketConnection _connection;

    public CharacterPointsService(IWebSocketConnection connection)
    {
        _connection = connection;
    }

    public Task<Result> SendAllocationAsync(IReadOnlyList<StatAllocationEntry> allocations, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "character.points.allocate.request",
            new CharacterPointsAllocationRequestPayload(allocations), ct);
}

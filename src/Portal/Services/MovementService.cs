using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>Moves the character; the server answers with a movement outcome and the new room.</summary>
public sealed class MovementService
{
    private readonly IWebSocketConnection _connection;

    public MovementService(IWebSocketConnection connection)
    {
        _connection = connection;
    }

    public Task<Result> SendDirectionAsync(string direction, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "movement.request", new MovementRequestPayload(direction), ct);
}

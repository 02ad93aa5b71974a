using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>Sends the player's typed commands; the answers arrive through the event loop.</summary>
public sealed class CommandService
{
    private readonly IWebSocketConnection _connection;

    public CommandService(IWebSocketConnection connection)
    {
        _connection = connection;
    }

    /// <summary>Sends a "command.request" and returns its correlation id.</summary>
    public Task<Result<string>> SendCommandAsync(string command, CancellationToken ct = default) =>
        GameRequest.SendTrackedAsync(_connection, "command.request", new CommandRequestPayload(command), ct);
}

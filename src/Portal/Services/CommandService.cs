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
    public async Task<Result<string>> SendCommandAsync(string command, CancellationToken ct = default)
    {
        var correlationId = Guid.NewGuid().ToString("N");
        var envelope = new MessageEnvelope(
            ProtocolVersion.Current, MessageCategory.Command, "command.request",
            correlationId, null, ProtocolSerializer.SerializePayload(new CommandRequestPayload(command)));
        var sendResult = await _connection.SendAsync(envelope, ct).ConfigureAwait(false);
        return sendResult.IsSuccess
            ? Result<string>.Success(correlationId)
            : Result<string>.Failure(sendResult.Errors);
    }
}

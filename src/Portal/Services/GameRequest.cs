using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>
/// Sends one game request under a fresh correlation id. The server answers it with events, which
/// GameEventService hands on, so the result only tells whether the request left.
/// </summary>
internal static class GameRequest
{
    public static async Task<Result> SendAsync<T>(
        IWebSocketConnection connection, string messageType, T payload, CancellationToken ct)
    {
        var envelope = new MessageEnvelope(
            ProtocolVersion.Current, MessageCategory.Command, messageType,
            Guid.NewGuid().ToString("N"), null, ProtocolSerializer.SerializePayload(payload));
        var sendResult = await connection.SendAsync(envelope, ct).ConfigureAwait(false);
        return sendResult.IsSuccess ? Result.Success() : Result.Failure(sendResult.Errors);
    }
}

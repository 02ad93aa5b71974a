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
        IWebSocketConnection connection, string messageType, T payload, CancellationToken ct) =>
        await SendTrackedAsync(connection, messageType, payload, ct).ConfigureAwait(false);

    /// <summary>As <see cref="SendAsync{T}"/>, and returns the request's correlation id.</summary>
    public static async Task<Result<string>> SendTrackedAsync<T>(
        IWebSocketConnection connection, string messageType, T payload, CancellationToken ct)
    {
        var correlationId = Guid.NewGuid().ToString("N");
        var envelope = new MessageEnvelope(
            ProtocolVersion.Current, MessageCategory.Command, messageType,
            correlationId, null, ProtocolSerializer.SerializePayload(payload));
        var sendResult = await connection.SendAsync(envelope, ct).ConfigureAwait(false);
        return sendResult.IsSuccess
            ? Result<string>.Success(correlationId)
            : Result<string>.Failure(sendResult.Errors);
    }
}

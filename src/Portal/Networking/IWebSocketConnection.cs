using Portal.Core.Results;
using Portal.Protocol;

namespace Portal.Networking;

/// <summary>One websocket to the game server that sends and receives whole envelopes.</summary>
public interface IWebSocketConnection : IAsyncDisposable
{
    ConnectionState State { get; }

    event EventHandler<ConnectionStateChangedEventArgs>? StateChanged;

    Task<Result> ConnectAsync(Uri serverUri, CancellationToken ct = default);

    Task<Result> SendAsync(MessageEnvelope envelope, CancellationToken ct = default);

    /// <summary>Waits for the next message from the server.</summary>
    Task<Result<MessageEnvelope>> ReceiveAsync(CancellationToken ct = default);

    Task DisconnectAsync();
}

/*
 * Wraps one ClientWebSocket at a time and exchanges whole JSON envelopes over it, reporting each
 * outcome as a Result rather than an exception, except when the caller cancels. ConnectAsync
 * builds a fresh socket each time, and SendAsync and ReceiveAsync refuse to work unless the state
 * is Connected. Every state change goes through SetState, which skips repeats and raises
 * StateChanged. Failures on a socket funnel through Drop, which ignores a socket that a later
 * ConnectAsync has already replaced. Sends and receives are serialised separately, so one send and
 * one receive may run at once.
 */
using System.Net.WebSockets;
using System.Text;
using Portal.Core.Results;
using Portal.Protocol;

namespace Portal.Networking;

/// <summary>
/// <see cref="IWebSocketConnection"/> over <see cref="ClientWebSocket"/>, one JSON envelope per text
/// message. A close from the server moves the state to Disconnected; a broken socket to Faulted.
/// </summary>
public sealed class WebSocketConnection : IWebSocketConnection
{
    private readonly WebSocketConnectionOptions _options;
    /// <summary>
    /// ClientWebSocket allows one outstanding send and one outstanding receive at a time, so each
    /// direction gets its own semaphore.
    /// </summary>
    private readonly SemaphoreSlim _sendLock = new(1, 1);
    private readonly SemaphoreSlim _receiveLock = new(1, 1);
    private readonly object _stateLock = new();
    /// <summary>
    /// Each method copies this into a local so that it finishes on the socket it started with, even
    /// if a reconnect swaps the field meanwhile.
    /// </summary>
    private ClientWebSocket? _socket;

    public WebSocketConnection(WebSocketConnectionOptions options)
    {
        _options = options;
    }

    public ConnectionState State { get; private set; }

    public event EventHandler<ConnectionStateChangedEventArgs>? StateChanged;

    public async Task<Result> ConnectAsync(Uri serverUri, CancellationToken ct = default)
    {
        var socket = new ClientWebSocket();
        // Disposing the old socket makes any call still running on it fail with
        // ObjectDisposedException; Drop then ignores that failure because the socket is no longer
        // current.
        _socket?.Dispose();
        _socket = socket;
        SetState(ConnectionState.Connecting);
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
        // The timeout is linked to the caller's token, so either one cancels the connect. With the
        // default 30 s, the failure message reads "did not answer within 30 s"; a 2.6 s timeout
        // would print as 3 s.
        timeout.CancelAfter(_options.ConnectTimeout);
        try
        {
            await socket.ConnectAsync(serverUri, timeout.Token).ConfigureAwait(false);
            SetState(ConnectionState.Connected);
            return Result.Success();
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // Only the caller's own cancellation escapes as an exception, and it leaves the state
            // at Disconnected rather than Faulted.
            SetState(ConnectionState.Disconnected);
            throw;
        }
        catch (OperationCanceledException)
        {
            // Reached when only the linked timeout fired, since the filter above did not match.
            SetState(ConnectionState.Faulted);
            return Result.Failure("CONNECT_TIMEOUT",
                $"{serverUri} did not answer within {_options.ConnectTimeout.TotalSeconds:0} s.");
        }
        catch (Exception ex)
        {
            SetState(ConnectionState.Faulted);
            return Result.Failure("CONNECT_FAILED", $"Cannot connect to {serverUri}: {ex.Message}");
        }
    }

    public async Task<Result> SendAsync(MessageEnvelope envelope, CancellationToken ct = default)
    {
        var socket = _socket;
        if (socket is null || State != ConnectionState.Connected)
        {
            return Result.Failure("NOT_CONNECTED", "The connection is not open.");
        }
        // Serialising before taking the lock keeps the lock held only for the socket write.
        var bytes = Encoding.UTF8.GetBytes(ProtocolSerializer.SerializeEnvelope(envelope));
        // Waiting sits outside the try block: if this wait is cancelled the semaphore was never
        // taken, so the finally block must not release it.
        await _sendLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // endOfMessage is true, so each envelope goes out as a single text message.
            await socket.SendAsync(bytes, WebSocketMessageType.Text, true, ct).ConfigureAwait(false);
            return Result.Success();
        }
        catch (Exception ex) when (ex is WebSocketException or ObjectDisposedException)
        {
            // Any other exception, such as a cancellation, propagates and leaves the state
            // unchanged.
            Drop(socket, ConnectionState.Faulted);
            return Result.Failure("SEND_FAILED", ex.Message);
        }
        finally
        {
            _sendLock.Release();
        }
    }

    public async Task<Result<MessageEnvelope>> ReceiveAsync(CancellationToken ct = default)
    {
        var socket = _socket;
        if (socket is null || State != ConnectionState.Connected)
        {
            return Result<MessageEnvelope>.Failure("NOT_CONNECTED", "The connection is not open.");
        }
        await _receiveLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            using var message = new MemoryStream();
            // A longer message is assembled over several reads; for example, 20000 bytes arrive as
            // 8192 + 8192 + 3616.
            var buffer = new byte[8192];
            ValueWebSocketReceiveResult received;
            do
            {
                received = await socket.ReceiveAsync(buffer.AsMemory(), ct).ConfigureAwait(false);
                if (received.MessageType == WebSocketMessageType.Close)
                {
                    // The state is dropped before the close reply is sent, so listeners see
                    // Disconnected even if that reply fails.
                    Drop(socket, ConnectionState.Disconnected);
                    try
                    {
                        // This completes the close handshake. CancellationToken.None keeps the
                        // caller's token from aborting it, and a failure here is ignored because
                        // the connection is already treated as closed.
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None)
                            .ConfigureAwait(false);
                    }
                    catch (WebSocketException)
                    {
                    }
                    // The server's description is preferred, then the name of its close status. If
                    // both are absent, the text ends after the colon.
                    return Result<MessageEnvelope>.Failure("CONNECTION_CLOSED",
                        "The server closed the connection: " + (socket.CloseStatusDescription ?? socket.CloseStatus?.ToString()));
                }
                message.Write(buffer, 0, received.Count);
            }
            while (!received.EndOfMessage);
            // GetBuffer avoids a copy but may be longer than the data, so only Length bytes are
            // decoded. A malformed envelope returns a failure but leaves the connection Connected.
            return ProtocolSerializer.DeserializeEnvelope(
                Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
        }
        catch (OperationCanceledException)
        {
            // A cancelled receive aborts the ClientWebSocket.
            if (socket.State != WebSocketState.Open)
            {
                // A receive cancelled while the socket is still Open leaves the state untouched.
                Drop(socket, ConnectionState.Disconnected);
            }
            throw;
        }
        catch (Exception ex) when (ex is WebSocketException or ObjectDisposedException)
        {
            Drop(socket, ConnectionState.Faulted);
            return Result<MessageEnvelope>.Failure("CONNECTION_FAULTED", ex.Message);
        }
        finally
        {
            _receiveLock.Release();
        }
    }

    public async Task DisconnectAsync()
    {
        var socket = _socket;
        // A close frame may only be sent from Open or CloseReceived; in any other socket state
        // this step is skipped.
        if (socket?.State is WebSocketState.Open or WebSocketState.CloseReceived)
        {
            // Two seconds bound the close, so DisconnectAsync cannot hang on a server that stops
            // answering.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            try
            {
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Client disconnect", timeout.Token)
                    .ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
            {
            }
        }
        // Set even when no socket ever connected. The socket itself stays undisposed until
        // DisposeAsync.
        SetState(ConnectionState.Disconnected);
    }

    public async ValueTask DisposeAsync()
    {
        await DisconnectAsync().ConfigureAwait(false);
        _socket?.Dispose();
    }

    /// <summary>Moves to <paramref name="state"/> when the socket that broke is still the current, open one.</summary>
    private void Drop(ClientWebSocket socket, ConnectionState state)
    {
        // Checking for Connected lets the first failure win: a later Faulted does not overwrite a
        // Disconnected set by a close, and a Connecting reconnect is never disturbed.
        if (ReferenceEquals(socket, _socket) && State == ConnectionState.Connected)
        {
            SetState(state);
        }
    }

    private void SetState(ConnectionState state)
    {
        lock (_stateLock)
        {
            // Repeated states raise no event.
            if (State == state)
            {
                return;
            }
            State = state;
        }
        // The event is raised outside the lock, so a slow handler does not block other threads
        // from setting the state.
        StateChanged?.Invoke(this, new ConnectionStateChangedEventArgs(state));
    }
}

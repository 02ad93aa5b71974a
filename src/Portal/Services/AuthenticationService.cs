/*
 * Opens a session on one connection by a handshake followed by a log-in or a resume, each a strict
 * request-reply exchange. HandshakeAsync connects when the connection is not Connected, then
 * stores the server's capabilities and managed settings and raises ServerCapabilitiesChanged.
 * ExchangeAsync takes the very next received message as the answer, so nothing else may receive on
 * the connection until these calls finish. A successful log-in or resume keeps the session for a
 * later ResumeSessionAsync.
 */
using System.Text.Json;
using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>
/// Opens the session: the handshake, then a log-in or the resume of a held session. Each request is
/// answered by the next message, before the event loop runs.
/// </summary>
public sealed class AuthenticationService
{
    private readonly IWebSocketConnection _connection;
    private readonly AuthenticationServiceOptions _options;
    /// <summary>
    /// Set only by Accept on success or by RestoreSession, and never cleared here, so a failed
    /// resume keeps it for another try.
    /// </summary>
    private SessionInfo? _session;

    public AuthenticationService(IWebSocketConnection connection, AuthenticationServiceOptions options)
    {
        _connection = connection;
        _options = options;
    }

    /// <summary>The capabilities the server announced in the last handshake.</summary>
    public IReadOnlyList<CapabilityInfo> ServerCapabilities { get; private set; } = [];

    /// <summary>The keys of the settings the server manages, from the last handshake.</summary>
    public IReadOnlyList<string> ServerManagedSettings { get; private set; } = [];

    /// <summary>
    /// Raised after each successful handshake even if the lists did not change; because of
    /// ConfigureAwait(false) it may not run on the caller's thread.
    /// </summary>
    public event EventHandler? ServerCapabilitiesChanged;

    public async Task<Result<SessionInfo>> AuthenticateAsync(string username, string password, CancellationToken ct = default)
    {
        // Every log-in repeats the handshake first, so credentials are sent only after the
        // capability lists are refreshed.
        var handshake = await HandshakeAsync(ct).ConfigureAwait(false);
        if (handshake.IsFailure)
        {
            return Result<SessionInfo>.Failure(handshake.Errors);
        }
        var reply = await ExchangeAsync<LoginResponse>(
            "login.request", "login.response", ProtocolSerializer.SerializePayload(new LoginRequest(username, password)), ct)
            .ConfigureAwait(false);
        if (reply.IsFailure)
        {
            return Result<SessionInfo>.Failure(reply.Errors);
        }
        // The server's code and message win; the fallbacks fill in only for nulls, e.g. Success
        // false with ErrorCode null gives AUTH_REJECTED.
        return Accept(reply.Value.Success, reply.Value.Session, reply.Value.ErrorCode ?? "AUTH_REJECTED",
            reply.Value.ErrorMessage ?? "Log-in rejected by server.");
    }

    /// <summary>Resumes the held session with its token, on a connection that has just opened.</summary>
    public async Task<Result<SessionInfo>> ResumeSessionAsync(CancellationToken ct = default)
    {
        // Checked before any network traffic, so without a prior log-in or RestoreSession this
        // fails without connecting.
        if (_session is null)
        {
            return Result<SessionInfo>.Failure("RESUME_NO_SESSION", "There is no session to resume.");
        }
        var handshake = await HandshakeAsync(ct).ConfigureAwait(false);
        if (handshake.IsFailure)
        {
            return Result<SessionInfo>.Failure(handshake.Errors);
        }
        var reply = await ExchangeAsync<SessionResumeResponse>(
            "session.resume.request", "session.resume.response",
            ProtocolSerializer.SerializePayload(new SessionResumeRequest(_session.SessionId)), ct).ConfigureAwait(false);
        if (reply.IsFailure)
        {
            return Result<SessionInfo>.Failure(reply.Errors);
        }
        return Accept(reply.Value.Success, reply.Value.Session, reply.Value.ErrorCode ?? "RESUME_REJECTED",
            reply.Value.ErrorMessage ?? "Session resume rejected by server.");
    }

    /// <summary>Takes over a session that was resumed outside this service.</summary>
    public void RestoreSession(SessionInfo session)
    {
        _session = session;
    }

    /// <summary>
    /// Success needs both the flag and a session; a true flag with a null session is reported as
    /// the given rejection, and only success replaces _session.
    /// </summary>
    private Result<SessionInfo> Accept(bool success, SessionInfo? session, string errorCode, string errorMessage)
    {
        if (!success || session is null)
        {
            return Result<SessionInfo>.Failure(errorCode, errorMessage);
        }
        _session = session;
        return Result<SessionInfo>.Success(session);
    }

    /// <summary>Connects when needed, then records what the server announces in its handshake.</summary>
    private async Task<Result> HandshakeAsync(CancellationToken ct)
    {
        // An open connection is reused; any other state connects to the configured URI.
        if (_connection.State != ConnectionState.Connected)
        {
            var connectResult = await _connection.ConnectAsync(_options.ServerUri, ct).ConfigureAwait(false);
            if (connectResult.IsFailure)
            {
                return connectResult;
            }
        }
        var request = new HandshakeRequest(
            _options.ClientName, _options.ClientVersion, ProtocolVersion.Current, _options.Capabilities);
        var reply = await ExchangeAsync<HandshakeResponse>(
            "handshake.request", "handshake.response", ProtocolSerializer.SerializePayload(request), ct).ConfigureAwait(false);
        if (reply.IsFailure)
        {
            return Result.Failure(reply.Errors);
        }
        // Null lists from the server become empty lists.
        ServerCapabilities = reply.Value.Capabilities ?? [];
        ServerManagedSettings = reply.Value.ManagedSettings ?? [];
        ServerCapabilitiesChanged?.Invoke(this, EventArgs.Empty);
        return Result.Success();
    }

    /// <summary>Sends a command and reads the next message, which must be its response.</summary>
    private async Task<Result<T>> ExchangeAsync<T>(string requestType, string responseType, JsonElement payload, CancellationToken ct)
    {
        // A fresh id in "N" format, 32 hex digits without dashes, ties the reply to this request.
        var correlationId = Guid.NewGuid().ToString("N");
        var envelope = new MessageEnvelope(
            ProtocolVersion.Current, MessageCategory.Command, requestType, correlationId, null, payload);
        var sendResult = await _connection.SendAsync(envelope, ct).ConfigureAwait(false);
        if (sendResult.IsFailure)
        {
            return Result<T>.Failure(sendResult.Errors);
        }
        var receiveResult = await _connection.ReceiveAsync(ct).ConfigureAwait(false);
        if (receiveResult.IsFailure)
        {
            return Result<T>.Failure(receiveResult.Errors);
        }
        var reply = receiveResult.Value;
        // Category Response, the expected type and the same correlation id must all match; an
        // event arriving first is not skipped but fails the exchange.
        if (reply.Category != MessageCategory.Response || reply.MessageType != responseType
            || reply.CorrelationId != correlationId)
        {
            return Result<T>.Failure("PROTOCOL_UNEXPECTED_REPLY", $"Expected {responseType}, received {reply.MessageType}.");
        }
        // Reading the payload can still fail, and that failure is returned as is.
        return ProtocolSerializer.DeserializePayload<T>(reply);
    }
}

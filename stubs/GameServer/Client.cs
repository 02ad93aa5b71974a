// Part of the stand-in game server (see Server.cs).
using System.Net.WebSockets;
using System.Text;
using Portal.Protocol;

namespace GameServer;

internal sealed record Account(string User, string Password, string Character);

/// <summary>The data file: the accounts and the keys of the client settings the server manages.</summary>
internal sealed record GameData(IReadOnlyList<string> ManagedSettings, IReadOnlyList<Account> Accounts);

/// <summary>A player's character; it outlives the connection, so a resumed session finds it again.</summary>
internal sealed partial class Character
{
    public Character(Account account)
    {
        Name = account.Character;
    }

    public string Name { get; }
    public int Hp { get; set; } = 100;
    public int MaxHp { get; set; } = 100;
    public int Mana { get; set; } = 50;
    public int MaxMana { get; set; } = 50;
    public int Stamina { get; set; } = 80;
    public int MaxStamina { get; set; } = 80;
    public bool InCombat { get; set; }

    public CommandPromptPayload Prompt() => new(
        true, Hp <= 0 ? "dead" : InCombat ? "fighting" : "standing", Hp > 0,
        Hp, MaxHp, Mana, MaxMana, Stamina, MaxStamina, InCombat);
}

/// <summary>One client connection and the character it plays once logged in.</summary>
internal sealed partial class Client
{
    private readonly WebSocket _socket;
    private readonly SemaphoreSlim _sendLock = new(1, 1);

    public Client(WebSocket socket)
    {
        _socket = socket;
    }

    public Character? Character { get; set; }

    public Task ReplyAsync<T>(MessageEnvelope request, string messageType, T payload) =>
        SendAsync(MessageCategory.Response, messageType, request.CorrelationId, payload);

    public async Task SendAsync<T>(MessageCategory category, string messageType, string? correlationId, T payload)
    {
        var envelope = new MessageEnvelope(ProtocolVersion.Current, category, messageType, correlationId,
            DateTimeOffset.UtcNow, ProtocolSerializer.SerializePayload(payload));
        var bytes = Encoding.UTF8.GetBytes(ProtocolSerializer.SerializeEnvelope(envelope));
        await _sendLock.WaitAsync();
        try
        {
            if (_socket.State == WebSocketState.Open)
            {
                await _socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
            }
        }
        finally
        {
            _sendLock.Release();
        }
    }

    /// <summary>Ends the connection from the server's side.</summary>
    public Task CloseAsync(string reason) =>
        _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, reason, CancellationToken.None);

    /// <summary>Hands each message to its handler until the client closes the socket.</summary>
    public async Task RunAsync()
    {
        var buffer = new byte[8192];
        using var message = new MemoryStream();
        while (true)
        {
            ValueWebSocketReceiveResult received;
            try
            {
                received = await _socket.ReceiveAsync(buffer.AsMemory(), CancellationToken.None);
            }
            catch (WebSocketException)
            {
                return;
            }
            if (received.MessageType == WebSocketMessageType.Close)
            {
                if (_socket.State == WebSocketState.CloseReceived)
                {
                    await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                }
                return;
            }
            message.Write(buffer, 0, received.Count);
            if (!received.EndOfMessage)
            {
                continue;
            }
            var parsed = ProtocolSerializer.DeserializeEnvelope(Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
            message.SetLength(0);
            if (parsed.IsFailure)
            {
                await ErrorAsync(null, parsed.Errors[0].Code, parsed.Errors[0].Message);
                continue;
            }
            await Server.DispatchAsync(this, parsed.Value);
        }
    }

    /// <summary>Reports a protocol error ("protocol.error", category Error).</summary>
    public Task ErrorAsync(string? correlationId, string code, string message) =>
        SendAsync(MessageCategory.Error, "protocol.error", correlationId, new ProtocolErrorPayload(code, message));
}

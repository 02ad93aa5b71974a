/*
 * Runs client networking and services against the game server that GameServerFixture hosts. The
 * tests cover login, session resume, command round trips, connection state events and endpoint
 * lookup. Each test opens its own WebSocketConnection from the fixture and disposes it at the end.
 * Outcomes arrive as Result values whose Errors carry codes, and replies are tied to requests by
 * correlation id. ResumeByHandAsync repeats the handshake and resume exchange with raw envelopes,
 * so a test can read the server's reply without the authentication service in between.
 */
using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;
using Portal.Services;

namespace Portal.Tests;

[Collection(GameServerCollection.Name)]
public sealed class ConnectionTests(GameServerFixture server)
{
    [Fact]
    public async Task LogInOpensASessionAndAWrongPasswordGetsItsError()
    {
        await using var connection = server.NewConnection();
        var auth = server.NewAuthenticationService(connection);
        // Counts raises of ServerCapabilitiesChanged across both login attempts.
        var announced = 0;
        auth.ServerCapabilitiesChanged += (_, _) => announced++;

        // The wrong password is tried first, so the same service must still log in after a
        // refusal.
        var refused = await auth.AuthenticateAsync("alice", "wrong");
        var session = await auth.AuthenticateAsync("alice", "wonderland");

        Assert.Single(refused.Errors);
        Assert.Equal("Alys", session.Value.CharacterName);
        Assert.NotEmpty(auth.ServerCapabilities);
        Assert.NotEmpty(auth.ServerManagedSettings);
        // Two raises over the refused and the accepted attempt.
        Assert.Equal(2, announced);
    }

    [Fact]
    public async Task SessionResumesByItsTokenAndAnUnknownTokenIsRejected()
    {
        await using var connection = server.NewConnection();
        var auth = server.NewAuthenticationService(connection);
        var session = (await auth.AuthenticateAsync("bob", "builder")).Value;
        // Only the socket closes; the auth service keeps the session it got from the login.
        await connection.DisconnectAsync();

        // As the reconnect loop does: a new socket, then the token the service holds.
        Assert.True((await connection.ConnectAsync(server.ServerUri)).IsSuccess);
        // ResumeSessionAsync uses the token the service kept, on the reconnected socket.
        var resumed = await auth.ResumeSessionAsync();
        // As PortalBootstrap.ResumeWithStoredSessionAsync does by hand on a fresh socket.
        var byHand = await ResumeByHandAsync(session.SessionId);
        // An unknown token is answered with Success false rather than a failed receive.
        var rejected = await ResumeByHandAsync("no-such-session");

        Assert.Equal(session.SessionId, resumed.Value.SessionId);
        Assert.Equal("Borin", byHand.Session?.CharacterName);
        Assert.False(rejected.Success);
    }

    [Fact]
    public async Task CommandGetsItsOutputAndPromptUnderItsCorrelationId()
    {
        await using var connection = await server.LogInAsync("alice", "wonderland");

        // The sent Result's value is the correlation id used to pick out the replies.
        var sent = await new CommandService(connection).SendCommandAsync("say hi |r there");
        // Waits for three replies that carry that correlation id.
        var replies = await GameServerFixture.ReceiveRepliesAsync(connection, sent.Value, 3);

        // The order is part of the contract: the response first, then the output, then the prompt.
        Assert.Equal(["command.response", "text.output", "command.prompt"], replies.Select(r => r.MessageType));
        Assert.Equal("ok", ProtocolSerializer.DeserializePayload<CommandResponsePayload>(replies[0]).Value.Status);
        var output = ProtocolSerializer.DeserializePayload<TextOutputPayload>(replies[1]).Value;
        Assert.Equal(sent.Value, output.CorrelationId);
        var prompt = ProtocolSerializer.DeserializePayload<CommandPromptPayload>(replies[2]).Value;
        // All three conditions must hold in the same prompt.
        Assert.True(prompt.CommandReady && prompt.IsAlive && prompt.MaxHp > 0);
    }

    [Fact]
    public async Task DroppedConnectionRaisesTheStateChange()
    {
        await using var connection = await server.LogInAsync("bob", "builder");
        var states = new List<ConnectionState>();
        connection.StateChanged += (_, e) => states.Add(e.NewState);

        // quit makes the server close the socket, so the loop reads until a receive fails.
        await new CommandService(connection).SendCommandAsync("quit");
        Result<MessageEnvelope> received;
        do
        {
            received = await connection.ReceiveAsync();
        }
        while (received.IsSuccess);

        // The closing read fails with exactly one error, CONNECTION_CLOSED.
        Assert.Equal("CONNECTION_CLOSED", received.Errors.Single().Code);
        // Exactly one state change, to Disconnected, is raised for the drop.
        Assert.Equal([ConnectionState.Disconnected], states);
    }

    [Fact]
    public async Task UnreachableServerFaultsTheConnection()
    {
        await using var connection = server.NewConnection();

        // The test expects nothing to listen at this address.
        var result = await connection.ConnectAsync(new Uri("ws://127.0.0.1:1/"));

        Assert.Equal("CONNECT_FAILED", result.Errors.Single().Code);
        // A failed connect leaves the connection Faulted, not Disconnected.
        Assert.Equal(ConnectionState.Faulted, connection.State);
    }

    [Fact]
    public void LiveAddressComesFromTheEnvironmentAndDefaultsToTheStandIn()
    {
        // Environment variables are process-wide, so the variable is cleared before the default is
        // read and again afterwards.
        Environment.SetEnvironmentVariable(PortalEndpoints.LiveAddressVariable, null);
        var standIn = PortalEndpoints.Resolve(PortalEndpointTarget.Live);
        Environment.SetEnvironmentVariable(PortalEndpoints.LiveAddressVariable, "ws://localhost:9000/game");
        var configured = PortalEndpoints.Resolve(PortalEndpointTarget.Live);
        Environment.SetEnvironmentVariable(PortalEndpoints.LiveAddressVariable, null);

        // With no variable set, Resolve falls back to a loopback host.
        Assert.Equal("127.0.0.1", standIn.Host);
        Assert.Equal(new Uri("ws://localhost:9000/game"), configured);
    }

    private async Task<SessionResumeResponse> ResumeByHandAsync(string token)
    {
        await using var connection = server.NewConnection();
        await connection.ConnectAsync(server.ServerUri);
        // The handshake must be answered before the resume request is sent on the fresh socket.
        await connection.SendAsync(GameServerFixture.Command("handshake.request",
            new HandshakeRequest("Portal", "1.0.0", ProtocolVersion.Current, [])));
        Assert.Equal("handshake.response", (await connection.ReceiveAsync()).Value.MessageType);
        var request = GameServerFixture.Command("session.resume.request", new SessionResumeRequest(token));
        await connection.SendAsync(request);
        var reply = (await connection.ReceiveAsync()).Value;
        // Comparing tuples checks category, type and correlation id in one assertion, naming all
        // three on failure.
        Assert.Equal((MessageCategory.Response, "session.resume.response", request.CorrelationId),
            (reply.Category, reply.MessageType, reply.CorrelationId));
        return ProtocolSerializer.DeserializePayload<SessionResumeResponse>(reply).Value;
    }
}

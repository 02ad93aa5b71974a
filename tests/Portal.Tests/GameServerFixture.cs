/*
 * Starts the game server as a child process on a free loopback port and blocks until the server
 * writes a line containing "listening". It then hands tests ready-made connections, authentication
 * services and logged-in sessions. It also offers helpers that build command envelopes and collect
 * the replies that match a correlation id. One instance is shared by every test in the GameServer
 * collection and kills the process tree when the collection ends.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Portal.Networking;
using Portal.Protocol;
using Portal.Services;

namespace Portal.Tests;

/// <summary>Starts the stand-in game server on a free loopback port for the tests of its collection.</summary>
public sealed class GameServerFixture : IDisposable
{
    private readonly Process _process;

    public GameServerFixture()
    {
        // Binding to port 0 makes the OS pick an unused port. The listener is stopped straight
        // away so the child process can bind that port itself.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        ServerUri = new Uri($"ws://127.0.0.1:{port}/");

        // Completed by the output handler below. The constructor blocks on it, so no test sees
        // ServerUri before the server is accepting connections.
        var started = new TaskCompletionSource();
        // Runs GameServer.dll from the test output folder, passing the port as its only argument.
        // The host comes from DOTNET_HOST_PATH, or "dotnet" on the PATH when that variable is
        // unset. Redirecting output requires UseShellExecute to be false.
        _process = new Process
        {
            StartInfo = new ProcessStartInfo(
                Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet",
                [Path.Combine(AppContext.BaseDirectory, "GameServer.dll"), port.ToString()])
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            }
        };
        _process.OutputDataReceived += (_, e) =>
        {
            // e.Data is null once the stream closes, so the "== true" comparison treats that case
            // as no match.
            if (e.Data?.Contains("listening") == true)
            {
                // TrySetResult rather than SetResult, because a second line containing "listening"
                // would otherwise throw on the output thread.
                started.TrySetResult();
            }
        };
        _process.Start();
        // Must follow Start. Without it, OutputDataReceived never fires and the wait below always
        // times out.
        _process.BeginOutputReadLine();
        // On timeout, the process is killed before throwing, so a failed start leaves no orphan
        // server holding the port.
        if (!started.Task.Wait(TimeSpan.FromSeconds(30)))
        {
            Dispose();
            throw new InvalidOperationException("The stand-in game server did not start.");
        }
    }

    public Uri ServerUri { get; }

    public WebSocketConnection NewConnection() =>
        new(new WebSocketConnectionOptions { ConnectTimeout = TimeSpan.FromSeconds(5) });

    public AuthenticationService NewAuthenticationService(IWebSocketConnection connection) =>
        new(connection, new AuthenticationServiceOptions(ServerUri, "Portal.Tests", "1.0.0", []));

    /// <summary>A connection logged in as the given account (see stubs/GameServer/accounts.json).</summary>
    public async Task<WebSocketConnection> LogInAsync(string user, string password)
    {
        // LogInAsync passes the fresh connection straight to authentication and returns only the
        // connection; the session result is checked and then dropped.
        var connection = NewConnection();
        var session = await NewAuthenticationService(connection).AuthenticateAsync(user, password);
        Assert.True(session.IsSuccess);
        return connection;
    }

    /// <summary>
    /// Each call gets a fresh Guid in "N" format, 32 hex digits with no hyphens, so two commands
    /// never share an id.
    /// </summary>
    public static MessageEnvelope Command<T>(string messageType, T payload) => new(
        ProtocolVersion.Current, MessageCategory.Command, messageType, Guid.NewGuid().ToString("N"), null,
        ProtocolSerializer.SerializePayload(payload));

    /// <summary>Reads messages until <paramref name="count"/> carry the correlation id, skipping the others.</summary>
    public static async Task<List<MessageEnvelope>> ReceiveRepliesAsync(IWebSocketConnection connection, string correlationId, int count)
    {
        var replies = new List<MessageEnvelope>();
        // One 10-second budget covers the whole loop, not each receive. Unrelated pushes therefore
        // still count against the time.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        while (replies.Count < count)
        {
            var received = await connection.ReceiveAsync(timeout.Token);
            Assert.True(received.IsSuccess);
            // Messages with any other correlation id are read and discarded, so they are lost to
            // later reads on this connection.
            if (received.Value.CorrelationId == correlationId)
            {
                replies.Add(received.Value);
            }
        }
        return replies;
    }

    public void Dispose()
    {
        // entireProcessTree also stops any processes the host started. WaitForExit runs before
        // Dispose so the port is released by the time the next run starts.
        _process.Kill(entireProcessTree: true);
        _process.WaitForExit();
        _process.Dispose();
    }
}

/// <summary>
/// Tests tagged with this collection name share one fixture: it is built before the first of them
/// and disposed after the last.
/// </summary>
[CollectionDefinition(Name)]
public sealed class GameServerCollection : ICollectionFixture<GameServerFixture>
{
    public const string Name = "GameServer";
}

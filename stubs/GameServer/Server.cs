// STAND-IN: this is not the real game server, which cannot be had here. It is a plain replacement
// that speaks the client's own protocol (Portal.Protocol) over a WebSocket on 127.0.0.1, so that the
// client's connection, log-in, session and command code can run. Accounts come from accounts.json.
// Start: dotnet run --project stubs/GameServer -- <port>
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Portal.Protocol;

namespace GameServer;

internal static partial class Server
{
    /// <summary>Message type -> handler. Other files of the stand-in add theirs in <see cref="AddHandlers"/>.</summary>
    internal static readonly Dictionary<string, Func<Client, MessageEnvelope, Task>> Handlers = new()
    {
        ["handshake.request"] = HandshakeAsync,
        ["login.request"] = LoginAsync,
        ["session.resume.request"] = ResumeAsync,
        ["command.request"] = CommandAsync
    };

    /// <summary>Command verb -> what it does, given the client and the rest of the line; returns the text output.</summary>
    internal static readonly Dictionary<string, Func<Client, string, Task<string>>> Commands = new(StringComparer.OrdinalIgnoreCase)
    {
        ["say"] = SayAsync,
        ["who"] = (_, _) => Task.FromResult("|wPlayers online:|n " + string.Join(", ", Players().Select(c => c.Character!.Name))),
        ["score"] = (client, _) => Task.FromResult(Score(client.Character!))
    };

    /// <summary>Runs after a log-in or resume has been answered: what the server pushes to a new session.</summary>
    internal static readonly List<Func<Client, Task>> SessionStarted = [];

    private static readonly HashSet<string> OpenMessageTypes = ["handshake.request", "login.request", "session.resume.request"];
    private static readonly ConcurrentDictionary<string, Character> Characters = new(StringComparer.OrdinalIgnoreCase);
    private static readonly ConcurrentDictionary<string, Character> Sessions = new();
    private static readonly ConcurrentDictionary<Client, byte> Clients = new();
    private static GameData _data = null!;

    /// <summary>Other files of the stand-in register their handlers, commands and pushes here.</summary>
    static partial void AddHandlers();

    private static async Task Main(string[] args)
    {
        var port = args.Length > 0 ? int.Parse(args[0]) : 7400;
        _data = JsonSerializer.Deserialize<GameData>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "accounts.json")),
            new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
        AddHandlers();

        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();
        app.UseWebSockets();
        app.Run(async context =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            var client = new Client(socket);
            Clients[client] = 0;
            try
            {
                await client.RunAsync();
            }
            finally
            {
                Clients.TryRemove(client, out _);
            }
        });
        await app.StartAsync();
        Console.WriteLine($"Game server stand-in listening on ws://127.0.0.1:{port}/");
        await app.WaitForShutdownAsync();
    }

    internal static async Task DispatchAsync(Client client, MessageEnvelope request)
    {
        if (!Handlers.TryGetValue(request.MessageType, out var handler))
        {
            await client.ErrorAsync(request.CorrelationId, "UNKNOWN_MESSAGE_TYPE", "Unknown message type " + request.MessageType + ".");
        }
        else if (client.Character is null && !OpenMessageTypes.Contains(request.MessageType))
        {
            await client.ErrorAsync(request.CorrelationId, "NO_SESSION", "Log in first.");
        }
        else
        {
            await handler(client, request);
        }
    }

    /// <summary>The players of all connections that are logged in.</summary>
    internal static IEnumerable<Client> Players() => Clients.Keys.Where(c => c.Character is not null);

    /// <summary>Doubles each '|' so that a player's text shows as typed and sets no colour.</summary>
    internal static string Escape(string text) => text.Replace("|", "||");

    private static Task HandshakeAsync(Client client, MessageEnvelope request)
    {
        // One capability per message family the stand-in answers ("login", "session", "command", ...).
        var capabilities = Handlers.Keys.Select(type => type.Split('.')[0]).Distinct()
            .Select(feature => new CapabilityInfo(feature, ProtocolVersion.Current.ToString())).ToList();
        return client.ReplyAsync(request, "handshake.response", new HandshakeResponse(capabilities, _data.ManagedSettings));
    }

    private static async Task LoginAsync(Client client, MessageEnvelope request)
    {
        var login = ProtocolSerializer.DeserializePayload<LoginRequest>(request);
        var account = login.IsSuccess
            ? _data.Accounts.FirstOrDefault(a => a.User == login.Value.Username && a.Password == login.Value.Password)
            : null;
        if (account is null)
        {
            await client.ReplyAsync(request, "login.response",
                new LoginResponse(false, null, "AUTH_INVALID_CREDENTIALS", "Unknown user or wrong password."));
            return;
        }
        var sessionId = Guid.NewGuid().ToString("N");
        var character = Characters.GetOrAdd(account.User, _ => new Character(account));
        Sessions[sessionId] = character;
        await StartSessionAsync(client, request, "login.response", character,
            new LoginResponse(true, new SessionInfo(sessionId, character.Name), null, null));
    }

    private static async Task ResumeAsync(Client client, MessageEnvelope request)
    {
        var resume = ProtocolSerializer.DeserializePayload<SessionResumeRequest>(request);
        if (resume.IsFailure || !Sessions.TryGetValue(resume.Value.SessionToken, out var character))
        {
            await client.ReplyAsync(request, "session.resume.response",
                new SessionResumeResponse(false, null, "SESSION_UNKNOWN", "The session has ended or never existed."));
            return;
        }
        await StartSessionAsync(client, request, "session.resume.response", character,
            new SessionResumeResponse(true, new SessionInfo(resume.Value.SessionToken, character.Name), null, null));
    }

    private static async Task StartSessionAsync<T>(Client client, MessageEnvelope request, string responseType, Character character, T response)
    {
        client.Character = character;
        await client.ReplyAsync(request, responseType, response);
        foreach (var push in SessionStarted)
        {
            await push(client);
        }
    }

    /// <summary>
    /// Answers a command with "command.response", then its "text.output" and a "command.prompt", all
    /// under the request's correlation id. "ping" gets the response alone; "quit" ends the session.
    /// </summary>
    private static async Task CommandAsync(Client client, MessageEnvelope request)
    {
        var line = ProtocolSerializer.DeserializePayload<CommandRequestPayload>(request) is { IsSuccess: true } parsed
            ? parsed.Value.Command.Trim()
            : string.Empty;
        var verb = line.Split(' ', 2)[0];
        var rest = line.Length > verb.Length ? line[(verb.Length + 1)..].Trim() : string.Empty;
        if (verb.Equals("ping", StringComparison.OrdinalIgnoreCase))
        {
            await client.ReplyAsync(request, "command.response", new CommandResponsePayload("ok"));
            return;
        }
        if (verb.Equals("quit", StringComparison.OrdinalIgnoreCase))
        {
            foreach (var ended in Sessions.Where(s => s.Value == client.Character).Select(s => s.Key).ToList())
            {
                Sessions.TryRemove(ended, out _);
            }
            await client.ReplyAsync(request, "command.response", new CommandResponsePayload("ok"));
            await client.ReplyAsync(request, "text.output", new TextOutputPayload(request.CorrelationId, "|wGoodbye.|n"));
            client.Character = null;
            await client.CloseAsync("quit");
            return;
        }
        var known = Commands.TryGetValue(verb, out var command);
        var text = known
            ? await command!(client, rest)
            : $"|rHuh? '{Escape(verb)}' is not a command.|n Try: {string.Join(", ", Commands.Keys.Order())}, quit.";
        await client.ReplyAsync(request, "command.response", new CommandResponsePayload(known ? "ok" : "unknown"));
        await client.ReplyAsync(request, "text.output", new TextOutputPayload(request.CorrelationId, text));
        await client.ReplyAsync(request, "command.prompt", client.Character!.Prompt());
    }

    private static async Task<string> SayAsync(Client client, string text)
    {
        if (text.Length == 0)
        {
            return "|rSay what?|n";
        }
        foreach (var other in Players().Where(c => c != client))
        {
            await other.SendAsync(MessageCategory.Event, "text.output", null,
                new TextOutputPayload(null, $"|c{client.Character!.Name} says, '{Escape(text)}'|n"));
        }
        return $"|cYou say, '{Escape(text)}'|n";
    }

    private static string Score(Character character) =>
        $"|y{character.Name}|n  \u001b[31mHP {character.Hp}/{character.MaxHp}\u001b[0m  " +
        $"\u001b[34mMana {character.Mana}/{character.MaxMana}\u001b[0m  " +
        $"\u001b[32mStamina {character.Stamina}/{character.MaxStamina}\u001b[0m";
}

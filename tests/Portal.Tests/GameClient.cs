/*
 * Wraps a logged-in WebSocketConnection for tests. It builds a GameEventService that feeds real
 * state objects, and records every other callback's value in a queue tagged with the callback's
 * name. The event loop enqueues through Note while test code polls with WaitForAsync or
 * WaitUntilAsync. Both re-check a condition every 20 ms for up to ten seconds. Forget clears the
 * record so a later wait sees only answers to the next request. DisposeAsync stops the event loop
 * before it disposes the connection.
 */
using System.Collections.Concurrent;
using Portal.Networking;
using Portal.Protocol;
using Portal.Services;
using Portal.State;

namespace Portal.Tests;

/// <summary>
/// A logged-in connection whose GameEventService feeds the state objects as PortalBootstrap wires
/// them, and records what reaches each callback under the callback's name.
/// </summary>
internal sealed class GameClient : IAsyncDisposable
{
    /// <summary>
    /// A concurrent queue, because the event loop enqueues while the test thread enumerates.
    /// </summary>
    private readonly ConcurrentQueue<(string Callback, object Value)> _received = new();

    private GameClient(WebSocketConnection connection)
    {
        Connection = connection;
        // The fourth argument runs each action at once on the calling thread, so state changes
        // happen on the event loop itself. The inventory callback packs items and currency into
        // one InventorySnapshotPayload so a test can wait on a single value. Party-tagged chat
        // goes through ApplyCommandResponse with an empty status.
        Events = new GameEventService(
            connection, Character, Target, action => action(),
            onRoomEntitiesSnapshot: entities => Note("onRoomEntitiesSnapshot", entities),
            onSkillsSnapshot: skills => Note("onSkillsSnapshot", skills),
            onMovementOutcome: message => Note("onMovementOutcome", message),
            onInventorySnapshot: (items, currency) => Note("onInventorySnapshot", new InventorySnapshotPayload(items, currency)),
            onEquipmentSnapshot: equipped => Note("onEquipmentSnapshot", equipped),
            onMapSnapshot: Map,
            serviceSink: Services,
            onDisconnectReasonChanged: reason => Note("onDisconnectReasonChanged", reason),
            onProtocolError: error => Note("onProtocolError", error),
            onCommandResponse: (id, status) => Chat.ApplyCommandResponse(id, status, commandText: null, echoSuppressed: false),
            onTextOutput: Chat.ApplyTextOutput,
            onCombatResult: (result, targetName) => Note("onCombatResult", (result, targetName)),
            onWeatherSnapshot: weather => Note("onWeatherSnapshot", weather),
            onWeatherChanged: weather => Note("onWeatherChanged", weather),
            onLocationContext: location => Note("onLocationContext", location),
            onItemActionResult: result => Note("onItemActionResult", result),
            onRoomItemsSnapshot: items => Note("onRoomItemsSnapshot", items),
            onTitlesSnapshot: titles => Note("onTitlesSnapshot", titles),
            onTitleEarned: title => Note("onTitleEarned", title),
            onTitleSelected: title => Note("onTitleSelected", title),
            onTitleResult: result => Note("onTitleResult", result),
            onReputationSnapshot: reputation => Note("onReputationSnapshot", reputation),
            onReputationChanged: reputation => Note("onReputationChanged", reputation),
            onStandingChanged: standing => Note("onStandingChanged", standing),
            partySink: Party,
            onPartyTaggedChatReceived: (id, commandText, echoSuppressed) => Chat.ApplyCommandResponse(id, string.Empty, commandText, echoSuppressed),
            onCommandPrompt: prompt =>
            {
                // Each prompt feeds both the chat state and the character state, chat first.
                Chat.ApplyCommandPrompt(prompt);
                Character.ApplyCommandPrompt(prompt.CommandReady, prompt.State, prompt.IsAlive, prompt.Hp, prompt.MaxHp,
                    prompt.Mana, prompt.MaxMana, prompt.Stamina, prompt.MaxStamina, prompt.InCombat);
            },
            onCombatOutput: Chat.ApplyCombatOutput,
            onRadioCatalogueReceived: catalogue => Note("onRadioCatalogueReceived", catalogue),
            onRadioPreferencesReceived: preferences => Note("onRadioPreferencesReceived", preferences),
            onRadioPreferencesSetResultReceived: result => Note("onRadioPreferencesSetResultReceived", result),
            onMapRouteReceived: Map.ApplyMapRoute);
    }

    public WebSocketConnection Connection { get; }
    public GameEventService Events { get; }
    public CharacterState Character { get; } = new();
    public TargetStats Target { get; } = new();
    public MapState Map { get; } = new();
    public PartyState Party { get; } = new();
    public ChatState Chat { get; } = new();
    public RecordingServiceSink Services { get; } = new();

    /// <summary>
    /// With <paramref name="startEvents"/> false the caller starts the event loop, so that what it
    /// does first is done before any answer is handled.
    /// </summary>
    public static async Task<GameClient> LogInAsync(GameServerFixture server, string user, string password, bool startEvents = true)
    {
        // The constructor only wires callbacks; nothing is handled until Events.Start runs.
        var client = new GameClient(await server.LogInAsync(user, password));
        if (startEvents)
        {
            // CancellationToken.None means only StopAsync in DisposeAsync ends the loop.
            client.Events.Start(CancellationToken.None);
            // The last thing the server pushes when a session starts.
            await client.WaitForAsync<RadioPreferencesPayload>("onRadioPreferencesReceived");
        }
        return client;
    }

    /// <summary>Sends a request the way PortalBootstrap does for the requests it builds itself.</summary>
    public Task SendAsync<T>(string messageType, T payload) =>
        Connection.SendAsync(GameServerFixture.Command(messageType, payload));

    /// <summary>The first value of type <typeparamref name="T"/> that reached the callback and matches.</summary>
    public async Task<T> WaitForAsync<T>(string callback, Func<T, bool>? match = null)
    {
        // found is assigned inside the condition, so the value that satisfied the poll is the one
        // returned.
        T[] found = [];
        // OfType skips values of another type under the same callback name. Take(1) returns the
        // earliest match in arrival order. A null match accepts any value.
        await WaitUntilAsync(() => (found = _received.Where(r => r.Callback == callback).Select(r => r.Value).OfType<T>()
            .Where(value => match?.Invoke(value) ?? true).Take(1).ToArray()).Length > 0);
        return found[0];
    }

    public static async Task WaitUntilAsync(Func<bool> condition)
    {
        // When the timeout fires, the Delay throws TaskCanceledException, which fails the waiting
        // test.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        while (!Holds(condition))
        {
            // The condition is re-checked every 20 ms.
            await Task.Delay(20, timeout.Token);
        }
    }

    /// <summary>A collection that the event loop is adding to may not be read this time; it is read again.</summary>
    private static bool Holds(Func<bool> condition)
    {
        try
        {
            return condition();
        }
        catch (InvalidOperationException)
        {
            // Enumerating a plain list while the event loop adds to it throws
            // InvalidOperationException. That counts as not yet true, and the next poll reads the
            // list again.
            return false;
        }
    }

    /// <summary>
    /// Only the callback record is cleared; the state objects and Services keep what they hold.
    /// </summary>
    public void Forget() => _received.Clear();

    public async ValueTask DisposeAsync()
    {
        // The loop is stopped first so it does not read from a disposed connection.
        await Events.StopAsync();
        await Connection.DisposeAsync();
    }

    private void Note(string callback, object value) => _received.Enqueue((callback, value));
}

/// <summary>
/// Records every service payload in one queue in arrival order; tests pick a kind out with OfType.
/// </summary>
internal sealed class RecordingServiceSink : IServiceContextSink
{
    public ConcurrentQueue<object> Received { get; } = new();

    public void ApplyShop(ShopSnapshotPayload payload) => Received.Enqueue(payload);

    public void ApplyBank(BankSnapshotPayload payload) => Received.Enqueue(payload);

    public void ApplyQuests(QuestSnapshotPayload payload) => Received.Enqueue(payload);

    public void ApplyWho(WhoListPayload payload) => Received.Enqueue(payload);

    public void ApplyServiceResult(ServiceResultPayload payload) => Received.Enqueue(payload);
}

/*
 * Reads envelopes in a background loop and routes each by message type through a table built once
 * in the constructor. Every table entry first deserializes the payload to its type, and a failed
 * read becomes a protocol error instead of a call. Some entries call their callback directly on
 * the loop's thread, while the map, shop, bank, quest, who, service result, target, character and
 * party updates are wrapped in the dispatcher. Start may be called again to replace the loop, and
 * StopAsync cancels it and waits for it to end.
 */
using Portal.Networking;
using Portal.Protocol;
using Portal.State;

namespace Portal.Services;

/// <summary>
/// Runs the receive loop of a logged-in session and hands each server message to its callback or
/// sink. Callbacks run on the loop's thread; changes to the state objects this service holds
/// (character, target, map, party, service sink) go through the dispatcher.
/// </summary>
public sealed class GameEventService
{
    private readonly IWebSocketConnection _connection;
    /// <summary>
    /// Keyed by exact message type; a type not in the table is dropped by Dispatch without any
    /// report.
    /// </summary>
    private readonly Dictionary<string, Action<MessageEnvelope>> _handlers;
    private readonly Action<string> _onDisconnectReasonChanged;
    private readonly Action<ProtocolErrorPayload> _onProtocolError;
    /// <summary>
    /// Source of the running loop's token, linked to the caller's token so cancelling either ends
    /// the loop.
    /// </summary>
    private CancellationTokenSource? _loopCts;
    /// <summary>
    /// Starts as a completed task so StopAsync before any Start returns at once.
    /// </summary>
    private Task _loop = Task.CompletedTask;

    public GameEventService(
        IWebSocketConnection connection,
        CharacterState character,
        TargetStats target,
        Action<Action> dispatcher,
        Action<IReadOnlyList<RoomEntityRecord>> onRoomEntitiesSnapshot,
        Action<IReadOnlyList<SkillRecord>> onSkillsSnapshot,
        Action<string> onMovementOutcome,
        Action<IReadOnlyList<InventoryItemRecord>, int> onInventorySnapshot,
        Action<IReadOnlyList<EquippedItemRecord>> onEquipmentSnapshot,
        MapState onMapSnapshot,
        IServiceContextSink serviceSink,
        Action<string> onDisconnectReasonChanged,
        Action<ProtocolErrorPayload> onProtocolError,
        Action<string, string> onCommandResponse,
        Action<TextOutputPayload> onTextOutput,
        Action<CombatResultPayload, string> onCombatResult,
        Action<WeatherSnapshotPayload> onWeatherSnapshot,
        Action<WeatherChangedPayload> onWeatherChanged,
        Action<LocationContextPayload> onLocationContext,
        Action<ItemActionResultPayload> onItemActionResult,
        Action<RoomItemsSnapshotPayload> onRoomItemsSnapshot,
        Action<TitlesSnapshotPayload> onTitlesSnapshot,
        Action<TitleEarnedPayload> onTitleEarned,
        Action<TitleSelectedPayload> onTitleSelected,
        Action<TitleResultPayload> onTitleResult,
        Action<ReputationSnapshotPayload> onReputationSnapshot,
        Action<ReputationChangedPayload> onReputationChanged,
        Action<StandingChangedPayload> onStandingChanged,
        PartyState partySink,
        Action<string, string, bool> onPartyTaggedChatReceived,
        Action<CommandPromptPayload> onCommandPrompt,
        Action<CombatOutputPayload> onCombatOutput,
        Action<RadioCataloguePayload> onRadioCatalogueReceived,
        Action<RadioPreferencesPayload> onRadioPreferencesReceived,
        Action<RadioPreferencesSetResultPayload> onRadioPreferencesSetResultReceived,
        Action<MapRoutePayload> onMapRouteReceived)
    {
        _connection = connection;
        _onDisconnectReasonChanged = onDisconnectReasonChanged;
        _onProtocolError = onProtocolError;
        // Ordinal keys match message types exactly, case included. In the entries below, null
        // lists in payloads become empty lists before the callback sees them, and
        // "command.response" passes an empty string when the envelope has no correlation id.
        _handlers = new(StringComparer.Ordinal)
        {
            ["room.entities"] = On<RoomEntitiesSnapshotPayload>(p => onRoomEntitiesSnapshot(p.Entities ?? [])),
            ["skills.snapshot"] = On<SkillsSnapshotPayload>(p => onSkillsSnapshot(p.Skills ?? [])),
            ["movement.outcome"] = On<MovementOutcomePayload>(p => onMovementOutcome(p.Message)),
            ["inventory.snapshot"] = On<InventorySnapshotPayload>(p => onInventorySnapshot(p.Items ?? [], p.Currency)),
            ["equipment.snapshot"] = On<EquipmentSnapshotPayload>(p => onEquipmentSnapshot(p.Equipped ?? [])),
            ["map.snapshot"] = On<MapSnapshotPayload>(p => dispatcher(() => onMapSnapshot.ApplySnapshot(p))),
            ["map.route"] = On(onMapRouteReceived),
            ["shop.snapshot"] = On<ShopSnapshotPayload>(p => dispatcher(() => serviceSink.ApplyShop(p))),
            ["bank.snapshot"] = On<BankSnapshotPayload>(p => dispatcher(() => serviceSink.ApplyBank(p))),
            ["quest.snapshot"] = On<QuestSnapshotPayload>(p => dispatcher(() => serviceSink.ApplyQuests(p))),
            ["who.list"] = On<WhoListPayload>(p => dispatcher(() => serviceSink.ApplyWho(p))),
            ["service.result"] = On<ServiceResultPayload>(p => dispatcher(() => serviceSink.ApplyServiceResult(p))),
            ["command.response"] = On<CommandResponsePayload>(
                (p, envelope) => onCommandResponse(envelope.CorrelationId ?? string.Empty, p.Status)),
            // The payload's own id is the one that counts; the envelope's stands in when it has none.
            ["text.output"] = On<TextOutputPayload>(
                (p, envelope) => onTextOutput(p with { CorrelationId = p.CorrelationId ?? envelope.CorrelationId })),
            ["command.prompt"] = On(onCommandPrompt),
            ["combat.output"] = On(onCombatOutput),
            ["combat.result"] = On<CombatResultPayload>(p =>
            {
                // The name is read here on the loop's thread, before the update is handed to the
                // dispatcher, so a payload with no name reports the target's current one, e.g.
                // TargetName "" with target.Name "Rat" gives "Rat".
                var targetName = string.IsNullOrEmpty(p.TargetName) ? target.Name : p.TargetName;
                dispatcher(() => target.ApplyCombatResult(p));
                // Called directly, not through the dispatcher, so it may run before the target
                // state has been updated.
                onCombatResult(p, targetName);
            }),
            ["target.update"] = On<TargetUpdatePayload>(p => dispatcher(() => target.Apply(p.Target))),
            ["character.stats"] = On<CharacterStatsPayload>(p => dispatcher(() => character.ApplyStats(p))),
            ["weather.snapshot"] = On(onWeatherSnapshot),
            ["weather.changed"] = On(onWeatherChanged),
            ["location.context"] = On(onLocationContext),
            ["item.action.result"] = On(onItemActionResult),
            ["room.items"] = On(onRoomItemsSnapshot),
            ["titles.snapshot"] = On(onTitlesSnapshot),
            ["title.earned"] = On(onTitleEarned),
            ["title.selected"] = On(onTitleSelected),
            ["title.result"] = On(onTitleResult),
            ["reputation.snapshot"] = On(onReputationSnapshot),
            ["reputation.changed"] = On(onReputationChanged),
            ["standing.changed"] = On(onStandingChanged),
            ["party.status"] = On<PartyStatusPayload>(p => dispatcher(() => partySink.ApplyStatus(p))),
            ["party.roster"] = On<PartyRosterPayload>(p => dispatcher(() => partySink.ApplyRoster(p))),
            ["party.invitation"] = On<PartyInvitationPayload>(p => dispatcher(() => partySink.ApplyInvitation(p))),
            ["party.chat.tag"] = On<PartyChatTagPayload>((p, envelope) => onPartyTaggedChatReceived(
                p.CorrelationId ?? envelope.CorrelationId ?? string.Empty, p.CommandText ?? string.Empty,
                p.EchoSuppressed)),
            ["radio.catalogue"] = On(onRadioCatalogueReceived),
            ["radio.preferences"] = On(onRadioPreferencesReceived),
            ["radio.preferences.set.result"] = On(onRadioPreferencesSetResultReceived),
        };
    }

    /// <summary>
    /// Starts the receive loop on <paramref name="ct"/>, ending the one before it. The loop ends
    /// when the token is cancelled or the connection drops.
    /// </summary>
    public void Start(CancellationToken ct)
    {
        // The old loop is cancelled but not awaited here; StopAsync waits only for the newest
        // loop.
        _loopCts?.Cancel();
        _loopCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        var token = _loopCts.Token;
        // Passing CancellationToken.None means the task always starts and the loop handles
        // cancellation itself, so _loop completes normally rather than as canceled and StopAsync's
        // await does not throw on a stop.
        _loop = Task.Run(() => ReceiveLoopAsync(token), CancellationToken.None);
    }

    public async Task StopAsync()
    {
        _loopCts?.Cancel();
        // Awaiting the loop means a callback already running finishes before StopAsync returns.
        await _loop.ConfigureAwait(false);
    }

    private async Task ReceiveLoopAsync(CancellationToken ct)
    {
        try
        {
            while (!ct.IsCancellationRequested)
            {
                var received = await _connection.ReceiveAsync(ct).ConfigureAwait(false);
                if (received.IsSuccess)
                {
                    Dispatch(received.Value);
                    continue;
                }

                // Only the first error of a failed receive is reported.
                var error = received.Errors[0];
                // A failed receive while still connected counts as a bad message and the loop
                // keeps reading; once the connection is no longer connected, the error becomes the
                // disconnect reason and the loop ends, e.g. message "socket closed" gives
                // "Disconnected: socket closed".
                if (_connection.State == ConnectionState.Connected)
                {
                    _onProtocolError(new ProtocolErrorPayload(error.Code, error.Message));
                    continue;
                }

                _onDisconnectReasonChanged("Disconnected: " + error.Message);
                return;
            }
        }
        catch (OperationCanceledException)
        {
            // Stopped.
        }
    }

    /// <summary>A message of no known type is ignored; a failing handler is reported, and the loop goes on.</summary>
    private void Dispatch(MessageEnvelope envelope)
    {
        try
        {
            // Any envelope of category Error is read as a ProtocolErrorPayload whatever its
            // message type, ahead of the table lookup.
            if (envelope.Category == MessageCategory.Error)
            {
                On(_onProtocolError)(envelope);
            }
            else if (_handlers.TryGetValue(envelope.MessageType, out var handle))
            {
                handle(envelope);
            }
        }
        catch (Exception ex)
        {
            // Turns an exception from a handler or callback into a CLIENT_EVENT_FAILED error
            // naming the message type, so one bad event does not end the loop.
            _onProtocolError(new ProtocolErrorPayload("CLIENT_EVENT_FAILED", envelope.MessageType + ": " + ex.Message));
        }
    }

    /// <summary>
    /// Adapts a payload-only callback to the two-argument form by ignoring the envelope.
    /// </summary>
    private Action<MessageEnvelope> On<T>(Action<T> handle) => On<T>((payload, _) => handle(payload));

    /// <summary>A payload that does not read as <typeparamref name="T"/> is reported as a protocol error.</summary>
    private Action<MessageEnvelope> On<T>(Action<T, MessageEnvelope> handle) => envelope =>
    {
        // Deserialization happens each time a message arrives, inside Dispatch's try, so a
        // throwing read is also caught there.
        var payload = ProtocolSerializer.DeserializePayload<T>(envelope);
        if (payload.IsSuccess)
        {
            handle(payload.Value, envelope);
        }
        else
        {
            _onProtocolError(new ProtocolErrorPayload(payload.Errors[0].Code, payload.Errors[0].Message));
        }
    };
}

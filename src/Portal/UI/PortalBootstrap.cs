/*
 * Owns one client session against the game server: a WebSocket connection, an authentication
 * service and a game event service whose callbacks feed server messages into the main view model,
 * mostly marshalled to the UI thread through OnUi. A session starts with StartAsync (username and
 * password) or ResumeWithStoredSessionAsync (saved token), and both set the session-active flag
 * that gates probes, some sends and reconnection. User actions are forwarded by building a
 * short-lived service object over the shared connection for each call. A latency loop started by
 * the constructor pings every 15 seconds, and OnCommandResponse matches replies to pending pings.
 * A drop during an active session starts a backoff reconnect that first resumes and then
 * re-authenticates with the remembered credentials; StopAsync and DisposeAsync tear everything
 * down.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;
using Portal.Services;
using Portal.State;

namespace Portal.UI;

/// <summary>
/// Implements IAsyncDisposable so that DisposeAsync can await StopAsync before it releases the
/// connection and the token sources.
/// </summary>
public sealed class PortalBootstrap : IAsyncDisposable {
    /// <summary>
    /// The single connection that the auth service, the event service and every per-call service
    /// object share; the constructor subscribes to its StateChanged to detect drops.
    /// </summary>
    private readonly IWebSocketConnection _connection;
    private readonly AuthenticationServiceOptions _authOptions;
    private readonly AuthenticationService _authService;
    private readonly GameEventService _eventService;
    private readonly ServiceContextSink _serviceSink;
    private readonly MainViewModel _viewModel;
    /// <summary>
    /// Created in the constructor and cancelled only in DisposeAsync, so the latency loop outlives
    /// StopAsync and just reports "-- ms" while no session is active.
    /// </summary>
    private CancellationTokenSource _monitorCts;
    /// <summary>
    /// Replaced by StartAsync before authenticating and by ResumeWithStoredSessionAsync after a
    /// successful resume; AttemptReconnectAsync uses its token for delays, connects, resume,
    /// re-auth and the restarted event service, and StopAsync cancels it.
    /// </summary>
    private CancellationTokenSource _reconnectCts;
    /// <summary>
    /// True only after StartAsync or a stored-session resume succeeds and false again after
    /// StopAsync; gates latency probes, radio and map-route sends, and whether a drop triggers
    /// reconnection.
    /// </summary>
    private bool _isSessionActive;
    /// <summary>
    /// Keeps a second reconnect loop from starting while one runs; set by AttemptReconnectAsync and
    /// cleared in its finally block and by StopAsync.
    /// </summary>
    private bool _isReconnecting;
    /// <summary>
    /// Credentials remembered by StartAsync for re-authentication during reconnect; a successful
    /// stored-session resume clears both, after which reconnect can only resume the session.
    /// </summary>
    private string _storedUsername;
    private string _storedPassword;

    public IUiService UiService { get; }

    // Metrics state
    private readonly DateTime _bootstrapStartTime;
    /// <summary>
    /// Send times of commands that went out through SendCommandAsync, oldest first; the queue
    /// object itself is also the lock shared by RecordCommandSent and CommandsPerSecond.
    /// </summary>
    private readonly ConcurrentQueue<DateTime> _commandTimestamps;
    /// <summary>
    /// Sliding window of round-trip times in milliseconds, capped at 1000 entries by
    /// RecordLatencySample and guarded by _latencyLock.
    /// </summary>
    private readonly List<double> _latencySamples;
    private readonly object _latencyLock;
    /// <summary>
    /// Reset on every successful login, resume or reconnect, and never set back to null, so after
    /// StopAsync the uptime keeps counting from the last start.
    /// </summary>
    private DateTime? _sessionStartTime;

    /// <summary>
    /// Measured from construction, not from login, so it includes time spent before and between
    /// sessions.
    /// </summary>
    public double BootstrapUptimeSeconds => (DateTime.UtcNow - _bootstrapStartTime).TotalSeconds;
    public double? SessionUptimeSeconds => _sessionStartTime.HasValue
        ? (DateTime.UtcNow - _sessionStartTime.Value).TotalSeconds
        : null;
    /// <summary>
    /// Rate over a fixed 60-second window rather than over the session's age: 30 commands in the
    /// last minute give 0.5 even if the session started ten seconds ago.
    /// </summary>
    public double CommandsPerSecond {
        get {
            var cutoff = DateTime.UtcNow.AddSeconds(-60);
            // RecordCommandSent enqueues under the same lock, so no timestamp sent while the
            // queue is drained and restored is lost.
            lock (_commandTimestamps) {
                // Drops expired timestamps from the front; since entries are enqueued in send
                // order, the loop stops at the first one still inside the window.
                while (_commandTimestamps.TryPeek(out var ts) && ts < cutoff) {
                    _commandTimestamps.TryDequeue(out _);
                }
                int count = 0;
                // Peek at remaining timestamps without dequeuing
                var tempQueue = new ConcurrentQueue<DateTime>();
                // Counts the survivors and copies them aside, then the queue is rebuilt from that
                // copy in the same order.
                foreach (var ts in _commandTimestamps) {
                    if (ts >= cutoff) {
                        count++;
                        tempQueue.Enqueue(ts);
                    }
                }
                // Drain and restore to avoid modifying the queue in-place during enumeration
                _commandTimestamps.Clear();
                foreach (var ts in tempQueue) {
                    _commandTimestamps.Enqueue(ts);
                }
                // Always divides by 60: with 6 recent commands this returns 0.1.
                return count / 60.0;
            }
        }
    }
    /// <summary>
    /// Mean of the retained samples, at most the latest 1000, or null before the first ping reply;
    /// samples of 40, 60 and 80 ms give 60.
    /// </summary>
    public double? AverageLatencyMs {
        get {
            lock (_latencyLock) {
                return _latencySamples.Count > 0
                    ? _latencySamples.Sum() / _latencySamples.Count
                    : null;
            }
        }
    }

    /// <summary>
    /// Called by SendCommandAsync only after a successful send, so rejected or failed commands
    /// don't count toward CommandsPerSecond.
    /// </summary>
    internal void RecordCommandSent() {
        lock (_commandTimestamps) {
            _commandTimestamps.Enqueue(DateTime.UtcNow);
        }
    }

    /// <summary>
    /// Called from OnCommandResponse while _pendingPingsLock is held, so the lock order here is
    /// always pending pings, then latency.
    /// </summary>
    internal void RecordLatencySample(double ms) {
        lock (_latencyLock) {
            _latencySamples.Add(ms);
            // Adding the 1001st sample evicts the oldest one, which keeps the average over the
            // most recent 1000 pings.
            if (_latencySamples.Count > 1000) {
                _latencySamples.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Reflects the flag only; the connection may already be down while a reconnect is in progress.
    /// </summary>
    public bool IsSessionActive => _isSessionActive;
    public bool IsReconnecting => _isReconnecting;

    /// <summary>
    /// Raised directly from the reconnect task after a resume or re-authentication succeeds, not
    /// through OnUi, so handlers that touch UI objects must marshal themselves.
    /// </summary>
    public event EventHandler SessionRestored;

    /// <summary>
    /// Wires every collaborator and callback before any connection exists, then starts the latency
    /// loop; a null viewModel throws, and a null uiService falls back to DefaultUiService.
    /// </summary>
    public PortalBootstrap(MainViewModel viewModel, IUiService uiService = null) {
        _bootstrapStartTime = DateTime.UtcNow;
        _commandTimestamps = new ConcurrentQueue<DateTime>();
        _latencySamples = new List<double>();
        _latencyLock = new object();

        _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        UiService = uiService ?? new DefaultUiService();
        // The configured timeout is clamped to 5–120 seconds: a setting of 2 yields 5 s and 300
        // yields 120 s.
        var wsOptions = new WebSocketConnectionOptions {
            ConnectTimeout = TimeSpan.FromSeconds(Math.Clamp(
                PortalSettings.Current.ConnectionTimeoutSeconds, 5, 120))
        };
        _connection = new WebSocketConnection(wsOptions);
        // Subscribed before any connect so that every later drop passes through
        // OnConnectionStateChanged.
        _connection.StateChanged += OnConnectionStateChanged;
        // Always targets the Live endpoint; these options also supply the server URI for
        // reconnects and the client name, version and empty capability list for the handshake in
        // ResumeWithStoredSessionAsync.
        _authOptions = new AuthenticationServiceOptions(
            PortalEndpoints.Resolve(PortalEndpointTarget.Live),
            "Portal",
            "1.0.0",
            Array.Empty<CapabilityInfo>());
        _authService = new AuthenticationService(_connection, _authOptions);
        _serviceSink = new ServiceContextSink(_viewModel);
        // The view model's save request goes out as a discarded task, so its Result (for example
        // NO_SESSION when logged out) is dropped.
        _viewModel.Radio.SavePreferences = payload => _ = SaveRadioPreferencesAsync(payload);
        // Rebuilds both lists from scratch on each change; capabilities are shown as feature and
        // version joined by "@".
        _authService.ServerCapabilitiesChanged += (_, _) => OnUi(() => {
            _viewModel.ServerCapabilities.Clear();
            foreach (var cap in _authService.ServerCapabilities) {
                _viewModel.ServerCapabilities.Add(cap.Feature + "@" + cap.Version);
            }
            _viewModel.ServerManagedSettings.Clear();
            foreach (var key in _authService.ServerManagedSettings) {
                _viewModel.ServerManagedSettings.Add(key);
            }
        });
        // Most callbacks go through OnUi, but the weather, location, ground-item, title,
        // reputation, item-result, radio and map-route callbacks touch the view model directly on
        // whatever thread the event service raises them.
        _eventService = new GameEventService(
            _connection,
            _viewModel.Character,
            _viewModel.Target,
            static action => System.Windows.Application.Current.Dispatcher.BeginInvoke(action),
            onRoomEntitiesSnapshot: entities => OnUi(() => _viewModel.ReplaceRoomEntities(entities)),
            onSkillsSnapshot: skills => OnUi(() => _viewModel.ReplaceSkills(skills)),
            onMovementOutcome: message => OnUi(() => _viewModel.MovementMessage = message),
            onInventorySnapshot: (items, currency) => OnUi(() => _viewModel.ReplaceInventory(items, currency)),
            onEquipmentSnapshot: equipped => OnUi(() => _viewModel.ReplaceEquipment(equipped)),
            onMapSnapshot: _viewModel.Map,
            serviceSink: _serviceSink,
            onDisconnectReasonChanged: feedback => OnUi(() => {
                // The status is set before the chat notice, so a failure while appending the
                // notice, which is swallowed, still leaves the status updated.
                _viewModel.ConnectionStatus = feedback;
                try { _viewModel.Chat.AppendLocalNotice(feedback); } catch { }
            }),
            onProtocolError: protocolError => OnUi(() => {
                // Shows the code alone when the message is blank, otherwise "code: message".
                var details = string.IsNullOrWhiteSpace(protocolError.Message)
                    ? protocolError.Code
                    : protocolError.Code + ": " + protocolError.Message;
                _viewModel.ConnectionStatus = details;
                try { _viewModel.Chat.AppendLocalNotice("Protocol error: " + details, isError: true); } catch { }
            }),
            onCommandResponse: (cid, status) => OnUi(() => {
                // Chat is updated first; OnCommandResponse then matches the same correlation id
                // against pending pings, here on the UI thread.
                _viewModel.Chat.ApplyCommandResponse(cid, status, commandText: null, echoSuppressed: false);
                OnCommandResponse(cid, status);
            }),
            onTextOutput: payload => {
                // Output belonging to a latency ping is dropped so the periodic "ping" command
                // never shows up in chat.
                if (!IsLatencyProbe(payload.CorrelationId)) {
                    OnUi(() => _viewModel.Chat.ApplyTextOutput(payload));
                }
            },
            onCombatResult: (payload, targetName) => {
                // Only valid kills are logged, and a missing target name becomes "a foe";
                // Application.Current is null-checked so nothing is logged when there is no
                // application.
                if (payload.Valid && payload.TargetKilled) {
                    var label = string.IsNullOrWhiteSpace(targetName) ? "a foe" : targetName;
                    System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => {
                        _viewModel.Social.LogActivity("activity_combat.png", "Defeated " + label);
                    }));
                }
            },
            onWeatherSnapshot: payload => _viewModel.UpdateWeatherContext(payload),
            onWeatherChanged: payload => _viewModel.UpdateWeatherChanged(payload),
            onLocationContext: payload => _viewModel.UpdateLocationContext(payload),
            onItemActionResult: payload => {
                // Only failures that carry error text change the status; silent failures and
                // successes leave it alone.
                if (!payload.Valid && !string.IsNullOrEmpty(payload.Error)) {
                    _viewModel.ConnectionStatus = payload.Error;
                }
            },
            onRoomItemsSnapshot: payload => _viewModel.ReplaceGroundItems(payload.Items ?? Array.Empty<GroundItemRecord>()),
            onTitlesSnapshot: payload => _viewModel.ApplyTitlesSnapshot(payload),
            onTitleEarned: static _ => { },
            onTitleSelected: payload => {
                // An empty title is ignored, so the current title and its id stay unchanged.
                if (!string.IsNullOrEmpty(payload.ActiveTitle)) {
                    _viewModel.Titles.ActiveTitle = payload.ActiveTitle;
                    _viewModel.Titles.ActiveTitleId = payload.ActiveTitleId;
                }
            },
            onTitleResult: payload => {
                // Only unsuccessful results that carry a message reach the connection status.
                if (!payload.Success && !string.IsNullOrEmpty(payload.Message)) {
                    _viewModel.ConnectionStatus = payload.Message;
                }
            },
            onReputationSnapshot: payload => _viewModel.ApplyReputationSnapshot(payload),
            onReputationChanged: payload => _viewModel.ApplyReputationChanged(payload),
            onStandingChanged: static _ => { },
            partySink: _viewModel.Party,
            onPartyTaggedChatReceived: (cid, commandText, echoSuppressed) => {
                // Uses the same ping filter as text output before recording the party-tagged
                // command in chat.
                if (!IsLatencyProbe(cid)) {
                    OnUi(() => _viewModel.Chat.ApplyCommandResponse(cid, string.Empty, commandText, echoSuppressed));
                }
            },
            onCommandPrompt: prompt => {
                // The chat prompt is marshalled to the UI thread, but the character's vitals and
                // combat state are applied immediately on the calling thread.
                OnUi(() => _viewModel.Chat.ApplyCommandPrompt(prompt));
                _viewModel.Character.ApplyCommandPrompt(
                    prompt.CommandReady, prompt.State, prompt.IsAlive,
                    prompt.Hp, prompt.MaxHp, prompt.Mana, prompt.MaxMana,
                    prompt.Stamina, prompt.MaxStamina, prompt.InCombat);
            },
            onCombatOutput: combat => OnUi(() => _viewModel.Chat.ApplyCombatOutput(combat)),
            onRadioCatalogueReceived: payload => {
                // The catalogue is applied before the notice, and the station count falls back to
                // 0 when the list is null.
                _viewModel.Radio.ApplyCatalogue(payload);
                try {
                    OnUi(() => _viewModel.Chat.AppendLocalNotice(
                        $"Radio catalogue received: {payload.Stations?.Count ?? 0} station(s), " +
                        $"version {payload.CatalogueVersion}."));
                } catch { }
            },
            onRadioPreferencesReceived: payload => _viewModel.Radio.ApplyPreferences(payload),
            onRadioPreferencesSetResultReceived: payload => {
                // A refusal posts an error notice; a success applies the returned preferences, and
                // a success without preferences changes nothing.
                if (!payload.Success) {
                    try {
                        _viewModel.Chat.AppendLocalNotice(
                            "Radio preferences were refused: " + (payload.ErrorMessage ?? "unknown reason"),
                            isError: true);
                    } catch { }
                } else if (payload.Preferences is not null) {
                    _viewModel.Radio.ApplyPreferences(payload.Preferences);
                }
            },
            onMapRouteReceived: payload => _viewModel.Map.ApplyMapRoute(payload));
        // The loop runs for the object's whole lifetime, and the returned task is discarded.
        _monitorCts = new CancellationTokenSource();
        // Fire-and-forget latency monitor
        _ = MonitorLatencyLoopAsync(_monitorCts.Token);
    }

    /// <summary>
    /// Like the other pass-through methods, this builds a new service over the shared connection on
    /// each call and does no session check of its own.
    /// </summary>
    public async Task<Result> RequestShopAsync(string shopId = null, CancellationToken ct = default) {
        return await new ServiceInteractionService(_connection).RequestShopAsync(shopId, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Fails with NO_SESSION unless the connection is up and a session is active; otherwise it
    /// sends under a fresh 32-hex-digit correlation id without waiting, and the outcome arrives
    /// later through onRadioPreferencesSetResultReceived.
    /// </summary>
    public async Task<Result> SaveRadioPreferencesAsync(RadioPreferencesSetRequestPayload payload, CancellationToken ct = default) {
        if (_connection.State != ConnectionState.Connected || !_isSessionActive) {
            return Result.Failure("NO_SESSION", "There is no active session.");
        }
        var correlationId = Guid.NewGuid().ToString("N");
        var envelope = new MessageEnvelope(
            ProtocolVersion.Current, MessageCategory.Command, "radio.preferences.set.request",
            correlationId, null, ProtocolSerializer.SerializePayload(payload));
        var sendResult = await _connection.SendAsync(envelope, ct).ConfigureAwait(false);
        return sendResult.IsSuccess ? Result.Success() : Result.Failure(sendResult.Errors);
    }

    /// <summary>
    /// Uses the same session gate and fire-and-forward send as the radio save; the route itself
    /// comes back through onMapRouteReceived.
    /// </summary>
    public async Task<Result> RequestMapRouteAsync(string fromRoomId, string toRoomId, CancellationToken ct = default) {
        if (_connection.State != ConnectionState.Connected || !_isSessionActive) {
            return Result.Failure("NO_SESSION", "There is no active session.");
        }
        var correlationId = Guid.NewGuid().ToString("N");
        var envelope = new MessageEnvelope(
            ProtocolVersion.Current, MessageCategory.Command, "map.route.request",
            correlationId, null, ProtocolSerializer.SerializePayload(new MapRouteRequestPayload(fromRoomId, toRoomId)));
        var sendResult = await _connection.SendAsync(envelope, ct).ConfigureAwait(false);
        return sendResult.IsSuccess ? Result.Success() : Result.Failure(sendResult.Errors);
    }

    public async Task<Result> BuyFromShopAsync(string shopId, string itemId, int quantity = 1, CancellationToken ct = default) {
        return await new ServiceInteractionService(_connection).BuyAsync(shopId, itemId, quantity, ct).ConfigureAwait(false);
    }

    public async Task<Result> SellToShopAsync(string shopId, string itemId, int quantity = 1, CancellationToken ct = default) {
        return await new ServiceInteractionService(_connection).SellAsync(shopId, itemId, quantity, ct).ConfigureAwait(false);
    }

    public async Task<Result> RequestBankAsync(CancellationToken ct = default) {
        return await new ServiceInteractionService(_connection).RequestBankAsync(ct).ConfigureAwait(false);
    }

    public async Task<Result> DepositAsync(int amount, CancellationToken ct = default) {
        return await new ServiceInteractionService(_connection).DepositAsync(amount, ct).ConfigureAwait(false);
    }

    public async Task<Result> WithdrawAsync(int amount, CancellationToken ct = default) {
        return await new ServiceInteractionService(_connection).WithdrawAsync(amount, ct).ConfigureAwait(false);
    }

    public async Task<Result> DoorActionAsync(string direction, string action, CancellationToken ct = default) {
        return await new ServiceInteractionService(_connection).DoorActionAsync(direction, action, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends a snapshot request only; the quest data is delivered to the view model through the
    /// event service.
    /// </summary>
    public async Task<Result> RequestQuestsAsync(CancellationToken ct = default) {
        return await new QuestService(_connection).RequestSnapshotAsync(ct).ConfigureAwait(false);
    }

    public async Task<Result> AcceptQuestAsync(string questId, CancellationToken ct = default) {
        return await new QuestService(_connection).SendAcceptAsync(questId, ct).ConfigureAwait(false);
    }

    public async Task<Result> AbandonQuestAsync(string questId, CancellationToken ct = default) {
        return await new QuestService(_connection).SendAbandonAsync(questId, ct).ConfigureAwait(false);
    }

    public async Task<Result> CompleteQuestAsync(string questId, CancellationToken ct = default) {
        return await new QuestService(_connection).SendCompleteAsync(questId, ct).ConfigureAwait(false);
    }

    public async Task<Result> RequestWhoAsync(CancellationToken ct = default) {
        return await new ServiceInteractionService(_connection).RequestWhoAsync(ct).ConfigureAwait(false);
    }

    public async Task<Result> CombatAttackAsync(string targetId, CancellationToken ct = default) {
        return await new CombatService(_connection).SendAttackAsync(targetId, ct).ConfigureAwait(false);
    }

    public async Task<Result> CombatSkillAsync(string skillId, string targetId = null, CancellationToken ct = default) {
        return await new CombatService(_connection).SendSkillAsync(skillId, targetId, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Not async: it returns the service's task directly, so exceptions surface when the caller
    /// awaits it.
    /// </summary>
    public Task<Result> SendMapSnapshotRequestAsync(string areaId = null, int? z = null, int offset = 0, int? limit = null, CancellationToken ct = default) {
        return new MapService(_connection).RequestSnapshotAsync(areaId, z, offset, limit, ct);
    }

    public async Task<Result> CombatSendCommandAsync(string command, CancellationToken ct = default) {
        return await new CombatService(_connection).SendCombatCommandAsync(command, ct).ConfigureAwait(false);
    }

    public async Task<Result> CombatServiceSendTargetSelectAsync(string targetId, CancellationToken ct = default) {
        return await new CombatService(_connection).SendTargetSelectAsync(targetId, ct).ConfigureAwait(false);
    }

    public async Task<Result> CombatRespawnAsync(CancellationToken ct = default) {
        return await new CombatService(_connection).SendRespawnAsync(ct).ConfigureAwait(false);
    }

    public async Task<Result> SendPickupAsync(string itemId, int quantity = -1, CancellationToken ct = default) {
        return await new ItemService(_connection).SendPickupAsync(itemId, quantity, ct).ConfigureAwait(false);
    }

    public async Task<Result> SendExamineAsync(string itemId, bool isInInventory = true, CancellationToken ct = default) {
        return await new ItemService(_connection).SendExamineAsync(itemId, isInInventory, ct).ConfigureAwait(false);
    }

    public async Task<Result> SendEquipAsync(string itemId, CancellationToken ct = default) {
        return await new EquipmentService(_connection).SendEquipAsync(itemId, ct).ConfigureAwait(false);
    }

    public async Task<Result> SendUnequipAsync(string slot, CancellationToken ct = default) {
        return await new EquipmentService(_connection).SendUnequipAsync(slot, ct).ConfigureAwait(false);
    }

    public async Task<Result> SendCharacterPointAllocationAsync(
        IReadOnlyList<StatAllocationEntry> allocations,
        CancellationToken ct = default) {
        return await new CharacterPointsService(_connection)
            .SendAllocationAsync(allocations, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Periodically sends a ping command to measure round-trip latency,
    /// publishing results to the view model. Runs independently of the
    /// reconnect loop and exits cleanly on cancellation.
    /// </summary>
    private async Task MonitorLatencyLoopAsync(CancellationToken ct) {
        try {
            while (!ct.IsCancellationRequested) {
                try {
                    // Probes only while connected and in a session; otherwise the display is reset
                    // to "-- ms" every cycle.
                    if (_connection.State == ConnectionState.Connected && _isSessionActive) {
                        var pingStart = DateTime.UtcNow;
                        // The ping is sent as an ordinary "command.request", so its reply also
                        // reaches the chat callbacks, which check IsLatencyProbe to hide it.
                        var pingCorrelationId = Guid.NewGuid().ToString("N");
                        var pingPayload = new CommandRequestPayload("ping");
                        var envelope = new MessageEnvelope(
                            ProtocolVersion.Current, MessageCategory.Command,
                            "command.request", pingCorrelationId, null,
                            ProtocolSerializer.SerializePayload(pingPayload));
                        var sendResult = await _connection.SendAsync(envelope, ct).ConfigureAwait(false);
                        if (sendResult.IsSuccess) {
                            // These two entries are added only after the send succeeds. A response
                            // that arrives before this line finds no pending entry and records no
                            // sample. They are written under the lock that the event and UI
                            // threads read them under.
                            lock (_pendingPingsLock) {
                                // _pendingPings serves timing and is removed on reply or timeout;
                                // _latencyProbeIds serves chat filtering and lives for 30 seconds.
                                _pendingPings[pingCorrelationId] = pingStart;
                                _latencyProbeIds[pingCorrelationId] = pingStart;
                            }
                            // Polls every 100 ms for up to 5 seconds; a reply at 230 ms ends the
                            // wait on about the third poll, while the sample itself is timed in
                            // OnCommandResponse at 230 ms.
                            using (var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                            using (var combined = CancellationTokenSource.CreateLinkedTokenSource(ct, timeoutCts.Token)) {
                                try {
                                    while (!combined.Token.IsCancellationRequested) {
                                        await Task.Delay(100, combined.Token).ConfigureAwait(false);
                                        // OnCommandResponse records the sample and removes the
                                        // entry, which ends this wait.
                                        lock (_pendingPingsLock) {
                                            if (!_pendingPings.ContainsKey(pingCorrelationId)) {
                                                break;
                                            }
                                        }
                                    }
                                } catch (OperationCanceledException) {
                                    // Timeout or cancellation
                                }
                                lock (_pendingPingsLock) {
                                    // After a timeout the entry is removed so a late reply records
                                    // no sample, though IsLatencyProbe still hides it from chat
                                    // within 30 seconds.
                                    _pendingPings.Remove(pingCorrelationId);
                                }
                            }
                        }
                    } else {
                        // View model errors are swallowed so the loop keeps running.
                        try { _viewModel.Latency = "-- ms"; } catch { }
                    }
                } catch {
                    // Ignore probe failures
                }
                // The 15 seconds run from the end of the previous wait, so a ping that times out
                // stretches that cycle to about 20 seconds; cancellation here leaves through the
                // outer handler.
                await Task.Delay(TimeSpan.FromSeconds(15), ct).ConfigureAwait(false);
            }
        } catch (OperationCanceledException) {
            // Normal shutdown
        }
    }

    /// <summary>
    /// Runs the action inline when there is no application dispatcher or the caller is already on
    /// the UI thread; otherwise it queues the action with BeginInvoke and returns before the action
    /// runs.
    /// </summary>
    private static void OnUi(Action action) {
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        if (dispatcher is null || dispatcher.CheckAccess()) {
            action();
            return;
        }
        dispatcher.BeginInvoke(action);
    }

    /// <summary>
    /// Ping correlation id to send time for pings still awaiting a reply; guarded by
    /// _pendingPingsLock together with _latencyProbeIds.
    /// </summary>
    private readonly Dictionary<string, DateTime> _pendingPings = new();
    private readonly object _pendingPingsLock = new();
    /// <summary>
    /// Ping ids kept only so that chat can recognise their replies; entries expire after 30 seconds
    /// inside IsLatencyProbe.
    /// </summary>
    private readonly Dictionary<string, DateTime> _latencyProbeIds = new();

    /// <summary>
    /// Returns false for a null or empty id; otherwise it prunes probe ids older than 30 seconds on
    /// every call and then checks, so a reply arriving 31 seconds after its ping is shown in chat.
    /// </summary>
    private bool IsLatencyProbe(string correlationId) {
        if (string.IsNullOrEmpty(correlationId)) {
            return false;
        }
        lock (_pendingPingsLock) {
            var cutoff = DateTime.UtcNow.AddSeconds(-30);
            foreach (var key in _latencyProbeIds
                .Where(kv => kv.Value < cutoff)
                .Select(kv => kv.Key)
                .ToList()) {
                _latencyProbeIds.Remove(key);
            }
            return _latencyProbeIds.ContainsKey(correlationId);
        }
    }

    /// <summary>
    /// A no-op for ids that aren't pending pings, which covers every user command; for a ping it
    /// records the round trip, shows it such as "230 ms", and removes the entry so the monitor's
    /// wait ends.
    /// </summary>
    internal void OnCommandResponse(string correlationId, string status) {
        lock (_pendingPingsLock) {
            if (_pendingPings.TryGetValue(correlationId, out var sentTime)) {
                // The start time was taken before SendAsync, so the sample includes the time spent
                // sending as well as the server round trip.
                var ms = (DateTime.UtcNow - sentTime).TotalMilliseconds;
                RecordLatencySample(ms);
                try { _viewModel.Latency = $"{ms:F0} ms"; } catch { }
                _pendingPings.Remove(correlationId);
            }
        }
    }

    /// <summary>
    /// Blank directions are rejected before any service object is created.
    /// </summary>
    public async Task<Result> SendMovementAsync(string direction, CancellationToken ct = default) {
        if (string.IsNullOrWhiteSpace(direction)) {
            return Result.Failure("MOVEMENT_NO_DIRECTION", "No direction provided.");
        }
        return await new MovementService(_connection).SendDirectionAsync(direction, ct).ConfigureAwait(false);
    }

    public async Task<Result> SendUseAsync(string itemId, string targetId = null, CancellationToken ct = default) {
        return await new ItemService(_connection).SendUseAsync(itemId, targetId, ct).ConfigureAwait(false);
    }

    public async Task<Result> SendDropAsync(string itemId, int quantity = 1, CancellationToken ct = default) {
        return await new ItemService(_connection).SendDropAsync(itemId, quantity, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Order matters: blank check, then sanitising, then the empty and 500-character checks on the
    /// sanitised text; "  look   north " becomes "look north", and 600 spaces around one letter
    /// still pass.
    /// </summary>
    public async Task<Result<string>> SendCommandAsync(string command, CancellationToken ct = default) {
        if (string.IsNullOrWhiteSpace(command)) {
            return Result<string>.Failure("COMMAND_EMPTY", "Cannot send an empty command.");
        }

        var sanitized = SanitizeCommand(command);
        if (sanitized.Length == 0) {
            return Result<string>.Failure("COMMAND_EMPTY", "Command contains no valid characters.");
        }
        if (sanitized.Length > 500) {
            return Result<string>.Failure("COMMAND_TOO_LONG", "Command exceeds 500 characters.");
        }

        var result = await new CommandService(_connection).SendCommandAsync(sanitized, ct).ConfigureAwait(false);
        if (result.IsFailure) {
            return result;
        }
        // Counted and tracked in chat only after the send succeeds, keyed by the correlation id
        // the service returns.
        RecordCommandSent();
        var correlationId = result.Value;
        _viewModel.Chat.TrackSent(correlationId, sanitized, ChatCommandPurpose.UserCommand);
        return Result<string>.Success(correlationId);
    }

    /// <summary>
    /// Goes through SendCommandAsync, so it is counted and tracked as a user command, and then
    /// TrackSent is called again for the same id with the party-roster purpose.
    /// </summary>
    public async Task<Result<string>> SendPartyRosterRequestAsync(CancellationToken ct = default) {
        var result = await SendCommandAsync("party list", ct).ConfigureAwait(false);
        if (result.IsFailure) {
            return result;
        }
        _viewModel.Chat.TrackSent(result.Value, "party list", ChatCommandPurpose.PartyRosterSync);
        return result;
    }

    public async Task<Result> PartyRequestStatusAsync(CancellationToken ct = default) {
        return await new PartyService(_connection).RequestStatusAsync(ct).ConfigureAwait(false);
    }

    public async Task<Result> PartyRequestRosterAsync(CancellationToken ct = default) {
        return await new PartyService(_connection).RequestRosterAsync(ct).ConfigureAwait(false);
    }

    public async Task<Result> PartyInviteAsync(string targetId, CancellationToken ct = default) {
        return await new PartyService(_connection).InviteAsync(targetId, ct).ConfigureAwait(false);
    }

    public async Task<Result> PartyRespondToInviteAsync(string invitationId, bool accept, CancellationToken ct = default) {
        return await new PartyService(_connection).RespondToInviteAsync(invitationId, accept, ct).ConfigureAwait(false);
    }

    public async Task<Result> PartyLeaveAsync(CancellationToken ct = default) {
        return await new PartyService(_connection).LeaveAsync(ct).ConfigureAwait(false);
    }

    public async Task<Result> PartyKickAsync(string targetId, CancellationToken ct = default) {
        return await new PartyService(_connection).KickAsync(targetId, ct).ConfigureAwait(false);
    }

    public async Task<Result> PartyTransferLeadershipAsync(string targetId, CancellationToken ct = default) {
        return await new PartyService(_connection).TransferLeadershipAsync(targetId, ct).ConfigureAwait(false);
    }

    public async Task<Result> PartyDisbandAsync(CancellationToken ct = default) {
        return await new PartyService(_connection).DisbandAsync(ct).ConfigureAwait(false);
    }

    public async Task<Result> PartySendChatAsync(string text, CancellationToken ct = default) {
        return await new PartyService(_connection).SendChatAsync(text, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Strips control characters, then collapses any whitespace run into one space and trims, so a
    /// kept tab also ends up as a space: "say\thi\r\n" becomes "say hi".
    /// </summary>
    private static string SanitizeCommand(string command) {
        if (string.IsNullOrEmpty(command)) {
            return string.Empty;
        }
        // Remove control characters except tab
        var sb = new System.Text.StringBuilder(command.Length);
        foreach (var c in command.Where(c => !char.IsControl(c) || c == '\t' )) {
            sb.Append(c);
        }
        // Collapse runs of whitespace to a single space
        return System.Text.RegularExpressions.Regex.Replace(sb.ToString(), @"\s+", " ").Trim();
    }

    /// <summary>
    /// Returns at once unless a session is active, no reconnect is running and the new state is
    /// Disconnected or Faulted; the reconnect is started as a discarded task, so this handler does
    /// no awaiting.
    /// </summary>
    private async void OnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e) {
        if (!_isSessionActive || _isReconnecting) {
            return;
        }
        if (e.NewState != ConnectionState.Disconnected && e.NewState != ConnectionState.Faulted) {
            return;
        }

        // With auto-reconnect off the loss is reported and the session flag stays set; nothing
        // retries.
        if (!PortalSettings.Current.AutoReconnect) {
            OnUi(() => {
                _viewModel.ConnectionStatus = "Disconnected";
                _viewModel.LastConnectionError = "Connection lost. Automatic reconnection is disabled in Settings.";
            });
            return;
        }

        OnUi(() => { _viewModel.ConnectionStatus = "Reconnecting..."; });

        // The chat notice needs both the general notification setting and the disconnection
        // setting.
        if (PortalSettings.Current.ShowConnectionNotifications
            && PortalSettings.Current.NotifyDisconnection) {
            OnUi(() => {
                try { _viewModel.Chat.AppendLocalNotice("Connection lost. Reconnecting...", isError: true); } catch { }
            });
        }

        _ = AttemptReconnectAsync();
    }

    /// <summary>
    /// Retries until the session is restored, the session ends, the token is cancelled, no
    /// credentials remain for re-auth, or an unexpected exception occurs.
    /// </summary>
    private async Task AttemptReconnectAsync() {
        if (_isReconnecting) {
            return;
        }

        _isReconnecting = true;
        var restored = false;

        try {
            var baseDelay = TimeSpan.FromSeconds(1);
            var maxDelay = TimeSpan.FromSeconds(30);
            var random = new Random();
            int attempt = 0;

            while (_isSessionActive && !_reconnectCts.Token.IsCancellationRequested) {
                attempt++;
                // Backoff of 1 s × 2^(attempt−1), capped at 30 s: attempts 1–6 wait 1, 2, 4, 8, 16
                // and 30 seconds, and every later attempt waits 30.
                var delay = TimeSpan.FromMilliseconds(Math.Min(
                    baseDelay.TotalMilliseconds * Math.Pow(2, attempt - 1),
                    maxDelay.TotalMilliseconds));
                // Jitter of ±25%: attempt 3's 4000 ms becomes somewhere between 3000 and 5000 ms,
                // which spreads out retries from many clients.
                var jitter = (random.NextDouble() * 2.0 - 1.0) * 0.25;
                var actualDelay = TimeSpan.FromMilliseconds(delay.TotalMilliseconds * (1.0 + jitter));

                // Each lambda captures the attempt number of its own iteration.
                OnUi(() => { _viewModel.ConnectionStatus = $"Reconnecting (attempt {attempt})..."; });
                await Task.Delay(actualDelay, _reconnectCts.Token).ConfigureAwait(false);

                if (_reconnectCts.Token.IsCancellationRequested) {
                    break;
                }

                var connectResult = await _connection.ConnectAsync(
                    _authOptions.ServerUri, _reconnectCts.Token).ConfigureAwait(false);
                // A failed connect shows the joined error messages and moves on to the next,
                // longer delay.
                if (connectResult.IsFailure) {
                    var message = string.Join("; ", connectResult.Errors.Select(x => x.Message));
                    OnUi(() => {
                        _viewModel.ConnectionStatus = "Reconnect failed: " + message;
                        _viewModel.LastConnectionError = message;
                    });
                    continue;
                }

                // The existing session is tried first; on success the event service is restarted
                // with the reconnect token and party status is re-requested.
                var resumeResult = await _authService.ResumeSessionAsync(_reconnectCts.Token).ConfigureAwait(false);
                if (resumeResult.IsSuccess) {
                    _sessionStartTime = DateTime.UtcNow;
                    OnUi(() => {
                        _viewModel.ConnectionStatus = "Reconnected";
                        _viewModel.LastConnectionError = string.Empty;
                        _viewModel.SessionId = resumeResult.Value.SessionId;
                        _viewModel.SessionStatus = "Authenticated: " + resumeResult.Value.CharacterName;
                    });
                    _eventService.Start(_reconnectCts.Token);
                    SessionRestored?.Invoke(this, EventArgs.Empty);
                    // Re-sync party after reconnect
                    _ = ReSyncPartyStatusAsync(_reconnectCts.Token);
                    restored = true;
                    break;
                }

                // Falls back to a full login only when both credentials are held; after a
                // stored-session resume they are cleared, so this branch ends the loop.
                if (!string.IsNullOrEmpty(_storedUsername) && !string.IsNullOrEmpty(_storedPassword)) {
                    var authResult = await _authService.AuthenticateAsync(
                        _storedUsername, _storedPassword, _reconnectCts.Token).ConfigureAwait(false);
                    if (authResult.IsSuccess) {
                        _sessionStartTime = DateTime.UtcNow;
                        OnUi(() => {
                            _viewModel.ConnectionStatus = "Reconnected";
                            _viewModel.LastConnectionError = string.Empty;
                            _viewModel.SessionId = authResult.Value.SessionId;
                            _viewModel.SessionStatus = "Authenticated: " + authResult.Value.CharacterName;
                        });
                        _eventService.Start(_reconnectCts.Token);
                        SessionRestored?.Invoke(this, EventArgs.Empty);
                        _ = ReSyncPartyStatusAsync(_reconnectCts.Token);
                        restored = true;
                        break;
                    }

                    // A failed re-authentication is shown, and the loop tries again after the next
                    // delay.
                    var authMessage = string.Join("; ", authResult.Errors.Select(x => x.Message));
                    OnUi(() => {
                        _viewModel.ConnectionStatus = "Re-auth failed: " + authMessage;
                        _viewModel.LastConnectionError = authMessage;
                    });
                } else {
                    OnUi(() => {
                        _viewModel.ConnectionStatus = "Reconnect failed: session expired. Please log in again.";
                        _viewModel.LastConnectionError = "Session expired. Please log in again.";
                    });
                    break;
                }
            }
        } catch (OperationCanceledException) {
            // Cancelled
        } catch (Exception ex) {
            // Any other exception ends the loop, and its message is shown as both status and
            // error.
            OnUi(() => {
                _viewModel.ConnectionStatus = "Reconnect error: " + ex.Message;
                _viewModel.LastConnectionError = ex.Message;
            });
        } finally {
            // Runs on every exit; when the session is still active and wasn't restored, the status
            // ends as "Disconnected" while LastConnectionError keeps the specific reason set
            // earlier.
            _isReconnecting = false;
            if (_isSessionActive && !restored) {
                OnUi(() => { _viewModel.ConnectionStatus = "Disconnected"; });
            }
        }
    }

    /// <summary>
    /// Both the request's Result and any exception are ignored.
    /// </summary>
    private async Task ReSyncPartyStatusAsync(CancellationToken ct) {
        try {
            await new PartyService(_connection).RequestStatusAsync(ct).ConfigureAwait(false);
        } catch {
            // Best effort — party status will update on next loop tick
        }
    }

    /// <summary>
    /// Validates input, remembers the credentials, authenticates, updates the view model, starts
    /// the event service with the caller's token, marks the session active and saves the session
    /// token; a failed login returns the auth result after recording its errors.
    /// </summary>
    public async Task<Result<SessionInfo>> StartAsync(string username, string password, CancellationToken ct = default) {
        if (string.IsNullOrWhiteSpace(username)) {
            return Result<SessionInfo>.Failure("AUTH_INVALID_USERNAME", "Username required");
        }

        if (string.IsNullOrWhiteSpace(password)) {
            return Result<SessionInfo>.Failure("AUTH_INVALID_PASSWORD", "Password required");
        }

        // Stored before authenticating, so the credentials stay held even when this login fails.
        _storedUsername = username;
        _storedPassword = password;

        // Created before authentication so that a later drop has a live token to reconnect with.
        _reconnectCts = new CancellationTokenSource();

        var authResult = await _authService.AuthenticateAsync(username, password, ct).ConfigureAwait(false);
        if (authResult.IsFailure) {
            var failure = string.Join("; ", authResult.Errors.Select(x => x.Message));
            OnUi(() => { _viewModel.LastConnectionError = failure; });
            return authResult;
        }

        // Describes the same Live endpoint the auth options were built with, for display in the
        // view model and the connect notice.
        const PortalEndpointTarget target = PortalEndpointTarget.Live;
        var describe = PortalEndpoints.Describe(target);
        var notify = PortalSettings.Current.ShowConnectionNotifications
                     && PortalSettings.Current.NotifyConnection;
        OnUi(() => {
            try {
                _viewModel.ConnectionTarget = describe;
                _viewModel.SessionId = authResult.Value.SessionId;
                _viewModel.SessionStatus = "Authenticated: " + authResult.Value.CharacterName;
                _viewModel.ConnectionStatus = "Connected";
                _viewModel.LastConnectionError = string.Empty;
                if (notify) {
                    _viewModel.Chat.AppendLocalNotice("Connected to " + describe + ".");
                }
            } catch { }
        });

        _eventService.Start(ct);
        // Set only after the event service starts, so a drop during login doesn't trigger
        // reconnection.
        _isSessionActive = true;
        _sessionStartTime = DateTime.UtcNow;

        // Re-sync party roster on fresh login
        _ = ReSyncPartyStatusAsync(ct);

        // Persist session token for auto-resume
        SecureCredentialStore.StoreSessionToken(authResult.Value.SessionId);

        return authResult;
    }

    /// <summary>
    /// Performs the handshake and resume itself with direct Send and Receive calls, before the
    /// event service is started, so it reads the replies itself; every failure returns the
    /// underlying errors or a RESUME_ code.
    /// </summary>
    public async Task<Result<SessionInfo>> ResumeWithStoredSessionAsync(CancellationToken ct = default) {
        var storedToken = SecureCredentialStore.GetStoredSessionToken();
        if (string.IsNullOrEmpty(storedToken)) {
            return Result<SessionInfo>.Failure("RESUME_NO_STORED_SESSION", "No stored session found.");
        }

        // Connect to ROP
        if (_connection.State == ConnectionState.Disconnected || _connection.State == ConnectionState.Faulted) {
            // Connects only from Disconnected or Faulted; any other state falls through to the
            // Connected check below.
            var connectResult = await _connection.ConnectAsync(_authOptions.ServerUri, ct);
            if (connectResult.IsFailure) {
                return Result<SessionInfo>.Failure(connectResult.Errors);
            }
        }

        if (_connection.State != ConnectionState.Connected) {
            return Result<SessionInfo>.Failure("RESUME_CONNECTION_UNAVAILABLE", "Cannot connect to ROP.");
        }

        // Handshake
        var corr = Guid.NewGuid().ToString("N");
        var handshakePayload = new HandshakeRequest(
            _authOptions.ClientName,
            _authOptions.ClientVersion,
            ProtocolVersion.Current,
            _authOptions.Capabilities);
        var handshakeEnvelope = new MessageEnvelope(
            ProtocolVersion.Current,
            MessageCategory.Command,
            "handshake.request",
            corr,
            null,
            ProtocolSerializer.SerializePayload(handshakePayload));

        var sendResult = await _connection.SendAsync(handshakeEnvelope, ct);
        if (sendResult.IsFailure) {
            return Result<SessionInfo>.Failure(sendResult.Errors);
        }

        var receiveResult = await _connection.ReceiveAsync(ct);
        if (receiveResult.IsFailure) {
            return Result<SessionInfo>.Failure(receiveResult.Errors);
        }

        var handshakeResponse = receiveResult.Value;
        // The first reply must be a Response of type "handshake.response", otherwise the resume
        // stops here.
        if (handshakeResponse.Category != MessageCategory.Response ||
            handshakeResponse.MessageType != "handshake.response") {
            return Result<SessionInfo>.Failure("RESUME_HANDSHAKE_INVALID", "Invalid handshake response.");
        }

        // Session resume
        var resumeCorr = Guid.NewGuid().ToString("N");
        var resumePayload = new SessionResumeRequest(storedToken);
        var resumeEnvelope = new MessageEnvelope(
            ProtocolVersion.Current,
            MessageCategory.Command,
            "session.resume.request",
            resumeCorr,
            null,
            ProtocolSerializer.SerializePayload(resumePayload));

        var resumeSend = await _connection.SendAsync(resumeEnvelope, ct);
        if (resumeSend.IsFailure) {
            return Result<SessionInfo>.Failure(resumeSend.Errors);
        }

        // Wait for response
        var resumeReceive = await _connection.ReceiveAsync(ct);
        if (resumeReceive.IsFailure) {
            return Result<SessionInfo>.Failure(resumeReceive.Errors);
        }

        var responseEnvelope = resumeReceive.Value;
        // The resume reply must also carry the correlation id of this request.
        if (responseEnvelope.Category != MessageCategory.Response ||
            responseEnvelope.MessageType != "session.resume.response" ||
            responseEnvelope.CorrelationId != resumeCorr) {
            return Result<SessionInfo>.Failure("RESUME_INVALID_RESPONSE", "Invalid resume response.");
        }

        var resumeResponseResult = ProtocolSerializer.DeserializePayload<SessionResumeResponse>(responseEnvelope);
        if (resumeResponseResult.IsFailure) {
            return Result<SessionInfo>.Failure(resumeResponseResult.Errors);
        }

        var resumeResponse = resumeResponseResult.Value;
        // A refusal or a missing session clears the saved token so later starts don't retry it;
        // missing error fields fall back to RESUME_REJECTED and a generic message.
        if (!resumeResponse.Success || resumeResponse.Session is null) {
            SecureCredentialStore.ClearSessionToken();
            var errorCode = resumeResponse.ErrorCode ?? "RESUME_REJECTED";
            var errorMessage = resumeResponse.ErrorMessage ?? "Session resume rejected by server.";
            return Result<SessionInfo>.Failure(errorCode, errorMessage);
        }

        // Clear stored credentials since we have a valid session
        _storedUsername = null;
        _storedPassword = null;

        // Set directly rather than through OnUi, and any exception is swallowed.
        try {
            _viewModel.SessionId = resumeResponse.Session.SessionId;
            _viewModel.SessionStatus = "Authenticated: " + resumeResponse.Session.CharacterName;
            _viewModel.ConnectionStatus = "Connected";
        } catch { }

        // A fresh token source gives a later reconnect loop its own cancellation.
        _reconnectCts = new CancellationTokenSource();

        // Restore auth service state and start event loop
        _authService.RestoreSession(resumeResponse.Session);
        _eventService.Start(ct);
        _isSessionActive = true;
        _sessionStartTime = DateTime.UtcNow;

        return Result<SessionInfo>.Success(resumeResponse.Session);
    }

    /// <summary>
    /// Clears both flags first so that the disconnect below is ignored by OnConnectionStateChanged
    /// and any reconnect loop exits; the latency loop keeps running until DisposeAsync.
    /// </summary>
    public async Task StopAsync() {
        _isSessionActive = false;
        _isReconnecting = false;
        try { _reconnectCts?.Cancel(); } catch { }
        await _eventService.StopAsync().ConfigureAwait(false);
        try { await _connection.DisconnectAsync().ConfigureAwait(false); } catch { }
        OnUi(() => { _viewModel.Party.Clear(); });
        // Also clears the saved token, so the next launch cannot resume this session.
        SecureCredentialStore.ClearSessionToken();
    }

    /// <summary>
    /// Stops the session and the latency monitor first, then disposes the connection and both token
    /// sources. Errors during disposal are ignored.
    /// </summary>
    public async ValueTask DisposeAsync() {
        await StopAsync().ConfigureAwait(false);
        // Cancelling the monitor ends its pending delay with an OperationCanceledException that
        // the loop treats as a normal shutdown.
        try { _monitorCts?.Cancel(); } catch { }
        try { await _connection.DisposeAsync().ConfigureAwait(false); } catch { }
        try { _monitorCts?.Dispose(); } catch { }
        try { _reconnectCts?.Dispose(); } catch { }
    }
}

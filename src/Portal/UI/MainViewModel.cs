/*
 * Holds the client's bindable game state in three kinds of member: text readouts, child state
 * objects created once, and observable collections that each server snapshot empties and refills.
 * Snapshots replace a whole list through one shared helper, while a reputation change patches a
 * single faction in place. Location and weather updates turn missing fields into empty values, so
 * a binding never receives null. The constructor fills the combat and memorized-spell slot
 * collections to their fixed counts before anything else can read them.
 */
using System.Collections.ObjectModel;
using Portal.Protocol;
using Portal.State;
using Portal.UI.Radio;

namespace Portal.UI;

/// <summary>
/// The main window's model: the session readouts, the state objects the event service feeds, and
/// the room, inventory, equipment, weather, titles and reputation snapshots. It holds no WPF type.
/// PortalBootstrap calls most of it on the UI thread, but its ground-items, titles, reputation,
/// location, weather and item-result callbacks call it from the event service's receive loop. The
/// skill and slot part is in MainViewModel.Progression.cs.
/// </summary>
public sealed partial class MainViewModel : ObservableState
{
    /// <summary>
    /// Starts as "Disconnected"; App maps each ConnectionStatus change through SessionIdleStatus to
    /// drive the idle monitor.
    /// </summary>
    private string _connectionStatus = "Disconnected";
    private string _connectionTarget = string.Empty;
    private string _lastConnectionError = string.Empty;
    /// <summary>
    /// Latency reads "-- ms" until a caller sets a measured value.
    /// </summary>
    private string _latency = "-- ms";
    private string _sessionId = string.Empty;
    private string _sessionStatus = string.Empty;
    private string _movementMessage = string.Empty;
    private int _currency;
    private string _roomName = string.Empty;
    private string _roomDescription = string.Empty;
    /// <summary>
    /// Starts as an empty dictionary, so bindings can look up exits before the first location
    /// update arrives.
    /// </summary>
    private IReadOnlyDictionary<string, RoomExitRecord> _roomExits = new Dictionary<string, RoomExitRecord>();
    private string _weatherCondition = string.Empty;
    private string _weatherDescription = string.Empty;
    private ShopSnapshotPayload? _shop;
    private BankSnapshotPayload? _bank;

    public MainViewModel()
    {
        // Slot i is built with index i, so for a count of 3 the slots hold 0, 1 and 2 in that
        // order.
        CombatSlots = new ObservableCollection<CombatSlot>(Enumerable.Range(0, CombatSlotCount).Select(i => new CombatSlot(i)));
        MemorizedSpells = new ObservableCollection<MemorizedSpellSlot>(Enumerable.Range(0, MemorizedSpellCount).Select(i => new MemorizedSpellSlot(i)));
    }

    /// <summary>The kinds of line the terminal colours through TerminalLineTypeToColorConverter.</summary>
    public enum TerminalLineType
    {
        System,
        RoomDescription,
        Movement,
        Chat,
        Combat,
        Command,
        CommandEcho,
        Error,
        Notification
    }

    /// <summary>
    /// Each child state is created with the view model and never swapped, so App can hand Party to
    /// PartyStatusWindowController and Radio to RadioPlayerService once at start-up.
    /// </summary>
    public ChatState Chat { get; } = new();
    public PartyState Party { get; } = new();
    public TargetStats Target { get; } = new();
    public CharacterState Character { get; } = new();
    public MapState Map { get; } = new();
    public SocialState Social { get; } = new();
    public TitlesState Titles { get; } = new();
    public RadioServerState Radio { get; } = new();

    /// <summary>"feature@version" for each capability the server announced.</summary>
    public ObservableCollection<string> ServerCapabilities { get; } = new();
    public ObservableCollection<string> ServerManagedSettings { get; } = new();

    /// <summary>
    /// Each setter turns null into an empty string, and setting the same text again raises no
    /// PropertyChanged.
    /// </summary>
    public string ConnectionStatus { get => _connectionStatus; set => Set(ref _connectionStatus, value ?? string.Empty); }
    public string ConnectionTarget { get => _connectionTarget; set => Set(ref _connectionTarget, value ?? string.Empty); }
    public string LastConnectionError { get => _lastConnectionError; set => Set(ref _lastConnectionError, value ?? string.Empty); }
    public string Latency { get => _latency; set => Set(ref _latency, value ?? string.Empty); }
    public string SessionId { get => _sessionId; set => Set(ref _sessionId, value ?? string.Empty); }
    public string SessionStatus { get => _sessionStatus; set => Set(ref _sessionStatus, value ?? string.Empty); }
    public string MovementMessage { get => _movementMessage; set => Set(ref _movementMessage, value ?? string.Empty); }

    /// <summary>
    /// The Replace methods below clear and refill these collections, so a binding sees one Reset
    /// followed by one Add per item.
    /// </summary>
    public ObservableCollection<RoomEntityRecord> RoomEntities { get; } = new();
    public ObservableCollection<GroundItemRecord> GroundItems { get; } = new();
    public ObservableCollection<InventoryItemRecord> Inventory { get; } = new();
    /// <summary>SlotVisibilityConverter reads this collection.</summary>
    public ObservableCollection<EquippedItemRecord> Equipped { get; } = new();
    public ObservableCollection<ReputationRecord> Reputations { get; } = new();
    public ObservableCollection<QuestRecord> Quests { get; } = new();
    public ObservableCollection<WhoEntryRecord> WhoList { get; } = new();

    /// <summary>The last shop opened; ServiceContextSink sets it.</summary>
    public ShopSnapshotPayload? Shop { get => _shop; set => Set(ref _shop, value); }
    /// <summary>The last bank snapshot; ServiceContextSink sets it.</summary>
    public BankSnapshotPayload? Bank { get => _bank; set => Set(ref _bank, value); }

    /// <summary>
    /// Private setters: only the update methods below change these values.
    /// </summary>
    public int Currency { get => _currency; private set => Set(ref _currency, value); }
    public string RoomName { get => _roomName; private set => Set(ref _roomName, value); }
    public string RoomDescription { get => _roomDescription; private set => Set(ref _roomDescription, value); }
    /// <summary>Keyed by lowercase direction, as ExitToBoolConverter expects.</summary>
    public IReadOnlyDictionary<string, RoomExitRecord> RoomExits { get => _roomExits; private set => Set(ref _roomExits, value); }
    public string WeatherCondition { get => _weatherCondition; private set => Set(ref _weatherCondition, value); }
    public string WeatherDescription { get => _weatherDescription; private set => Set(ref _weatherDescription, value); }

    public void ReplaceRoomEntities(IReadOnlyList<RoomEntityRecord>? entities) => Replace(RoomEntities, entities);

    public void ReplaceGroundItems(IReadOnlyList<GroundItemRecord>? items) => Replace(GroundItems, items);

    /// <summary>
    /// Inventory is refilled before Currency changes, so a handler of the Currency change already
    /// sees the new items.
    /// </summary>
    public void ReplaceInventory(IReadOnlyList<InventoryItemRecord>? items, int currency)
    {
        Replace(Inventory, items);
        Currency = currency;
    }

    public void ReplaceEquipment(IReadOnlyList<EquippedItemRecord>? equipped) => Replace(Equipped, equipped);

    public void UpdateLocationContext(LocationContextPayload payload)
    {
        RoomName = payload.Name ?? string.Empty;
        RoomDescription = payload.Description ?? string.Empty;
        // A missing exits map becomes a new empty dictionary; dictionaries compare by reference,
        // so each update that brings a different dictionary instance raises PropertyChanged.
        RoomExits = payload.Exits ?? new Dictionary<string, RoomExitRecord>();
    }

    /// <summary>
    /// The snapshot and the change event both go through SetWeather, so whichever arrives last sets
    /// both fields.
    /// </summary>
    public void UpdateWeatherContext(WeatherSnapshotPayload payload) => SetWeather(payload.Condition, payload.Description);

    public void UpdateWeatherChanged(WeatherChangedPayload payload) => SetWeather(payload.Condition, payload.Description);

    public void ReplaceQuests(IReadOnlyList<QuestRecord>? quests) => Replace(Quests, quests);

    public void ReplaceWhoList(IReadOnlyList<WhoEntryRecord>? players) => Replace(WhoList, players);

    /// <summary>
    /// The titles list is refilled before the active title and its id are set, so a handler of
    /// ActiveTitle can already find that title in Titles.
    /// </summary>
    public void ApplyTitlesSnapshot(TitlesSnapshotPayload payload)
    {
        Replace(Titles.Titles, payload.Titles);
        Titles.ActiveTitle = payload.ActiveTitle ?? string.Empty;
        Titles.ActiveTitleId = payload.ActiveTitleId;
    }

    /// <summary>
    /// A snapshot replaces every faction; a later change patches one of them through
    /// ApplyReputationChanged.
    /// </summary>
    public void ApplyReputationSnapshot(ReputationSnapshotPayload payload) => Replace(Reputations, payload.Factions);

    /// <summary>Replaces the faction's entry in place, or adds it when the faction is new.</summary>
    public void ApplyReputationChanged(ReputationChangedPayload payload)
    {
        var reputation = payload.Reputation;
        // Matches by FactionId, and only the first match is replaced through the indexer, which
        // keeps its position; changing the second of three factions leaves it second.
        for (var i = 0; i < Reputations.Count; i++)
        {
            if (Reputations[i].FactionId == reputation.FactionId)
            {
                Reputations[i] = reputation;
                return;
            }
        }

        // A faction not yet listed is added at the end.
        Reputations.Add(reputation);
    }

    private void SetWeather(string? condition, string? description)
    {
        WeatherCondition = condition ?? string.Empty;
        WeatherDescription = description ?? string.Empty;
    }

    private static void Replace<T>(ObservableCollection<T> target, IEnumerable<T>? items)
    {
        // Empties the target first, then adds each item in source order; a null source leaves the
        // collection empty.
        target.Clear();
        foreach (var item in items ?? [])
        {
            target.Add(item);
        }
    }
}

// Part of the stand-in game server (see Server.cs): the game world it keeps in memory, seeded from
// world.json, and the snapshots of it that the client's game events carry.
using System.Text.Json;
using Portal.Protocol;
using Portal.State;

namespace GameServer;

internal sealed record ExitData(string To, string? Door);

internal sealed record RoomData(
    string Id, string Name, string Area, int X, int Y, int Z, string Description,
    Dictionary<string, ExitData> Exits, Dictionary<string, int>? Items, List<string>? Creatures, string? Shop, bool Bank,
    WeatherSnapshotPayload? Weather);

internal sealed record ItemData(string Id, string Name, int Price, string? Slot, int Heal, string Description);

internal sealed record CreatureData(
    string Id, string Name, string Kind, bool Hostile, int Level, int MaxHp, int Damage, int Experience,
    string? Faction, int Reputation);

internal sealed record ShopData(string Id, string Name, List<string> Items);

internal sealed record QuestData(string Id, string Name, string Description, string Kill, int Gold);

internal sealed record SkillData(
    string SkillId, string Name, string Description, string Category, bool IsPassive, string? CostType,
    int CostAmount, int CooldownSeconds, bool TargetRequired, bool TargetEnemy, int Damage, int Heal)
{
    public SkillRecord ToRecord() => new(SkillId, Name, Description, Category, IsPassive, CostType, CostAmount,
        CooldownSeconds, 0, TargetRequired, TargetEnemy);
}

internal sealed record TitleData(string TitleId, string Name, string? Kill);

internal sealed record FactionData(string FactionId, string FactionName, int Value);

internal sealed record StandingData(int From, string Name);

internal sealed record WorldData(
    string StartRoom, int StartGold, Dictionary<string, int> StartItems, Dictionary<string, string> StartEquipment,
    List<RoomData> Rooms, List<ItemData> Items, List<CreatureData> Creatures, List<ShopData> Shops,
    List<QuestData> Quests, List<SkillData> Skills, List<CharacterStatRecord> Stats, int StartPoints,
    List<TitleData> Titles, List<FactionData> Factions, List<StandingData> Standings,
    WeatherSnapshotPayload Weather, RadioCataloguePayload Radio);

/// <summary>A creature where it lives; it is dead while its health is 0 and comes back after a while.</summary>
internal sealed class Creature(CreatureData data, string roomId)
{
    public CreatureData Data { get; } = data;
    public string RoomId { get; } = roomId;
    public int Hp { get; set; } = data.MaxHp;
}

internal sealed class Party(Character leader)
{
    public Character Leader { get; set; } = leader;
    public List<Character> Members { get; } = [leader];
}

/// <summary>What the game keeps of a character beside its vitals.</summary>
internal sealed partial class Character
{
    public string RoomId { get; set; } = Server.World.StartRoom;
    public int Gold { get; set; } = Server.World.StartGold;
    public int BankGold { get; set; }
    public Dictionary<string, int> Inventory { get; } = new(Server.World.StartItems);
    public Dictionary<string, string> Equipment { get; } = new(Server.World.StartEquipment);
    public Dictionary<string, int> Stats { get; } = Server.World.Stats.ToDictionary(s => s.StatId, s => s.Value);
    public int UnspentPoints { get; set; } = Server.World.StartPoints;
    public long Experience { get; set; }
    public int Level => 1 + (int)(Experience / 100);
    public Dictionary<string, string> Quests { get; } = [];
    public HashSet<string> Kills { get; } = [];
    public string? TargetId { get; set; }
    public Party? Party { get; set; }
    public List<string> Titles { get; } = [Server.World.Titles[0].TitleId];
    public string? ActiveTitleId { get; set; } = Server.World.Titles[0].TitleId;
    public Dictionary<string, int> Reputation { get; } = Server.World.Factions.ToDictionary(f => f.FactionId, f => f.Value);
    public RadioPreferencesPayload RadioPreferences { get; set; } = new([], []);
}

internal static partial class Server
{
    internal static WorldData World { get; private set; } = null!;
    private static Dictionary<string, RoomData> Rooms = [];
    private static Dictionary<string, ItemData> Items = [];
    private static Dictionary<string, Dictionary<string, int>> RoomItems = [];
    private static Dictionary<string, string> Doors = [];
    private static List<Creature> CreatureList = [];

    private static void LoadWorld()
    {
        World = JsonSerializer.Deserialize<WorldData>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "world.json")),
            new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
        Rooms = World.Rooms.ToDictionary(r => r.Id);
        Items = World.Items.ToDictionary(i => i.Id);
        RoomItems = World.Rooms.ToDictionary(r => r.Id, r => new Dictionary<string, int>(r.Items ?? []));
        Doors = World.Rooms.SelectMany(r => r.Exits.Values.Where(e => e.Door is not null)
            .Select(e => (DoorKey(r.Id, e.To), e.Door!))).DistinctBy(d => d.Item1).ToDictionary(d => d.Item1, d => d.Item2);
        CreatureList = World.Rooms.SelectMany(r => (r.Creatures ?? [])
            .Select(id => new Creature(World.Creatures.Single(c => c.Id == id), r.Id))).ToList();
    }

    /// <summary>Both sides of a door share its state.</summary>
    private static string DoorKey(string a, string b) => string.CompareOrdinal(a, b) < 0 ? a + "|" + b : b + "|" + a;

    private static string? DoorState(string roomId, ExitData exit) =>
        Doors.TryGetValue(DoorKey(roomId, exit.To), out var state) ? state : null;

    private static IEnumerable<Creature> CreaturesIn(string roomId) => CreatureList.Where(c => c.RoomId == roomId && c.Hp > 0);

    private static IEnumerable<Client> PlayersIn(string roomId) => Players().Where(c => c.Character!.RoomId == roomId);

    private static Client? ClientOf(Character character) => Players().FirstOrDefault(c => c.Character == character);

    private static void Add(Dictionary<string, int> stack, string itemId, int quantity)
    {
        stack[itemId] = stack.GetValueOrDefault(itemId) + quantity;
        if (stack[itemId] <= 0)
        {
            stack.Remove(itemId);
        }
    }

    private static LocationContextPayload Location(Character character)
    {
        var room = Rooms[character.RoomId];
        return new LocationContextPayload(room.Id, room.Name, room.Description, room.Area,
            room.Exits.ToDictionary(e => e.Key, e => new RoomExitRecord(e.Value.To, DoorState(room.Id, e.Value))));
    }

    /// <summary>A room's own weather, or the world's.</summary>
    private static WeatherSnapshotPayload WeatherOf(string roomId) => Rooms[roomId].Weather ?? World.Weather;

    private static RoomEntitiesSnapshotPayload Entities(string roomId) => new(roomId,
        CreaturesIn(roomId).Select(c => new RoomEntityRecord(c.Data.Id, c.Data.Name, c.Data.Kind, c.Data.Hostile, c.Data.Level))
            .Concat(PlayersIn(roomId).Select(p => new RoomEntityRecord(p.Character!.Name, p.Character.Name, "player", false, p.Character.Level)))
            .ToList());

    private static RoomItemsSnapshotPayload GroundItems(string roomId) => new(roomId,
        RoomItems[roomId].Select(i => new GroundItemRecord(i.Key, Items[i.Key].Name, i.Value)).ToList());

    private static InventorySnapshotPayload Inventory(Character character) => new(
        character.Inventory.Select(i => new InventoryItemRecord(i.Key, Items[i.Key].Name, i.Value, Items[i.Key].Slot)).ToList(),
        character.Gold);

    private static EquipmentSnapshotPayload Equipment(Character character) => new(
        character.Equipment.Select(e => new EquippedItemRecord(e.Key, e.Value, Items[e.Value].Name)).ToList());

    private static CharacterStatsPayload StatsOf(Character character) => new(character.Name, character.Level,
        character.Experience, character.UnspentPoints,
        World.Stats.Select(s => s with { Value = character.Stats[s.StatId] }).ToList());

    private static TitlesSnapshotPayload TitlesOf(Character character)
    {
        var active = World.Titles.FirstOrDefault(t => t.TitleId == character.ActiveTitleId);
        return new TitlesSnapshotPayload(active?.TitleId, active?.Name,
            World.Titles.Where(t => character.Titles.Contains(t.TitleId)).Select(t => new TitleRecord(t.TitleId, t.Name)).ToList());
    }

    private static string Standing(int value) => (World.Standings.LastOrDefault(s => value >= s.From) ?? World.Standings[0]).Name;

    private static ReputationRecord ReputationOf(Character character, FactionData faction)
    {
        var value = character.Reputation[faction.FactionId];
        return new ReputationRecord(faction.FactionId, faction.FactionName, value, Standing(value));
    }

    private static QuestSnapshotPayload QuestsOf(Character character) => new(World.Quests
        .Select(q => new QuestRecord(q.Id, q.Name, q.Description, character.Quests.GetValueOrDefault(q.Id, "available")))
        .ToList());

    private static PartyStatusPayload PartyStatusOf(Character character) => character.Party is not { } party
        ? new PartyStatusPayload(false, null, [])
        : new PartyStatusPayload(true, party.Leader.Name, party.Members.Select(m => new PartyStatusMember(
            m.Name, m.Name, m == party.Leader, m.Hp, m.MaxHp, m.Mana, m.MaxMana, m.Prompt().State, false,
            ClientOf(m) is not null)).ToList());

    private static PartyRosterPayload PartyRosterOf(Character character) => new(character.Party?.Members
        .Select(m => new PartyMemberEntry(m.Name, m.Name, m.Name, m.Level, null, null)).ToList() ?? []);
}

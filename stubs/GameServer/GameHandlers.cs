// Part of the stand-in game server (see Server.cs): the game requests (movement, combat, items,
// equipment, points, party, quests, shop, bank, doors, who, map, radio) and what it pushes when a
// session starts. Each request changes the world and is answered with the events that show it.
using Portal.Protocol;

namespace GameServer;

internal static partial class Server
{
    /// <summary>One game request at a time changes the world.</summary>
    private static readonly SemaphoreSlim Gate = new(1, 1);

    private static readonly Dictionary<string, (Character From, Character To)> Invitations = [];

    static partial void AddHandlers()
    {
        LoadWorld();
        var handlers = new Dictionary<string, Func<Client, MessageEnvelope, Task>>
        {
            ["movement.request"] = MoveAsync,
            ["combat.attack.request"] = AttackAsync,
            ["combat.skill.request"] = SkillAsync,
            ["combat.command.request"] = CombatCommandAsync,
            ["combat.target.request"] = TargetAsync,
            ["combat.respawn.request"] = RespawnAsync,
            ["item.pickup.request"] = (client, request) => TransferAsync(client, request, pickUp: true),
            ["item.drop.request"] = (client, request) => TransferAsync(client, request, pickUp: false),
            ["item.use.request"] = UseAsync,
            ["item.examine.request"] = ExamineAsync,
            ["equipment.equip.request"] = WearAsync,
            ["equipment.unequip.request"] = WearAsync,
            ["character.points.allocate.request"] = AllocateAsync,
            ["door.action.request"] = DoorAsync,
            ["who.request"] = WhoAsync,
            ["map.snapshot.request"] = MapAsync,
            ["map.route.request"] = RouteAsync,
            ["radio.preferences.set.request"] = RadioAsync
        };
        foreach (var action in new[] { "status", "roster", "invite", "invite.respond", "leave", "kick", "transfer", "disband", "chat" })
        {
            handlers[$"party.{action}.request"] = PartyAsync;
        }
        foreach (var action in new[] { "snapshot", "accept", "abandon", "complete" })
        {
            handlers[$"quest.{action}.request"] = QuestAsync;
        }
        foreach (var action in new[] { "snapshot", "buy", "sell" })
        {
            handlers[$"shop.{action}.request"] = ShopAsync;
        }
        foreach (var action in new[] { "snapshot", "deposit", "withdraw" })
        {
            handlers[$"bank.{action}.request"] = BankAsync;
        }
        foreach (var (type, handler) in handlers)
        {
            Handlers[type] = (client, request) => Locked(() => handler(client, request));
        }
        Commands["title"] = async (client, rest) =>
        {
            var text = string.Empty;
            await Locked(async () => text = await TitleAsync(client, rest));
            return text;
        };
        Commands["party"] = async (client, rest) =>
        {
            var text = string.Empty;
            await Locked(() => Task.FromResult(text = PartyListText(client.Character!, rest)));
            return text;
        };
        SessionStarted.Add(client => Locked(() => PushSessionAsync(client)));
    }

    /// <summary>The "party list" command: the roster as text, which the client keeps as its party roster.</summary>
    private static string PartyListText(Character character, string rest) =>
        !rest.Equals("list", StringComparison.OrdinalIgnoreCase) ? "|rUse: party list|n"
        : character.Party is not { } party ? "You are not in a party."
        : "|wYour party:|n " + string.Join(", ", party.Members.Select(m =>
            $"{m.Name}{(m == party.Leader ? " (leader)" : string.Empty)} Lv {m.Level}"));

    private static async Task Locked(Func<Task> work)
    {
        await Gate.WaitAsync();
        try
        {
            await work();
        }
        finally
        {
            Gate.Release();
        }
    }

    /// <summary>An answer under the request's correlation id, or a push when there is no request.</summary>
    private static Task Send<T>(Client client, MessageEnvelope? request, string messageType, T payload) =>
        client.SendAsync(request is null ? MessageCategory.Event : MessageCategory.Response, messageType,
            request?.CorrelationId, payload);

    /// <summary>The request's payload, or null once a payload that does not read has been reported.</summary>
    private static async Task<T?> ReadAsync<T>(Client client, MessageEnvelope request) where T : class
    {
        var payload = ProtocolSerializer.DeserializePayload<T>(request);
        if (payload.IsFailure)
        {
            await client.ErrorAsync(request.CorrelationId, payload.Errors[0].Code, payload.Errors[0].Message);
            return null;
        }
        return payload.Value;
    }

    private static Task ServiceResult(Client client, MessageEnvelope request, string action, bool success, string message) =>
        Send(client, request, "service.result", new ServiceResultPayload(action, success, message));

    private static string Capital(string text) => text.Length == 0 ? text : char.ToUpperInvariant(text[0]) + text[1..];

    private static async Task PushSessionAsync(Client client)
    {
        var character = client.Character!;
        await Send(client, null, "character.stats", StatsOf(character));
        await Send(client, null, "skills.snapshot", new SkillsSnapshotPayload(World.Skills.Select(s => s.ToRecord()).ToList()));
        await Send(client, null, "inventory.snapshot", Inventory(character));
        await Send(client, null, "equipment.snapshot", Equipment(character));
        await SendRoomAsync(client, null);
        await Send(client, null, "titles.snapshot", TitlesOf(character));
        await Send(client, null, "reputation.snapshot",
            new ReputationSnapshotPayload(World.Factions.Select(f => ReputationOf(character, f)).ToList()));
        await Send(client, null, "weather.snapshot", WeatherOf(character.RoomId));
        await Send(client, null, "radio.catalogue", World.Radio);
        await Send(client, null, "radio.preferences", character.RadioPreferences);
    }

    private static async Task SendRoomAsync(Client client, MessageEnvelope? request)
    {
        var roomId = client.Character!.RoomId;
        await Send(client, request, "location.context", Location(client.Character));
        await Send(client, request, "room.entities", Entities(roomId));
        await Send(client, request, "room.items", GroundItems(roomId));
    }

    /// <summary>Tells everyone in the room who is there now.</summary>
    private static async Task RoomEntitiesChangedAsync(string roomId, Client? mover, MessageEnvelope? request)
    {
        foreach (var player in PlayersIn(roomId))
        {
            await Send(player, player == mover ? request : null, "room.entities", Entities(roomId));
        }
    }

    private static async Task MoveAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<MovementRequestPayload>(client, request) is { } move)
        {
            await MoveAsync(client, request, move.Direction.Trim().ToLowerInvariant());
        }
    }

    private static async Task MoveAsync(Client client, MessageEnvelope request, string direction)
    {
        var character = client.Character!;
        var room = Rooms[character.RoomId];
        var door = room.Exits.TryGetValue(direction, out var exit) ? DoorState(room.Id, exit) : null;
        var refusal = exit is null ? "You can't go that way."
            : character.Hp <= 0 ? "You are dead."
            : door is "closed" or "locked" ? $"The door {direction} is {door}."
            : null;
        if (refusal is not null)
        {
            await Send(client, request, "movement.outcome", new MovementOutcomePayload(false, direction, refusal, room.Id));
            return;
        }
        character.RoomId = exit!.To;
        character.TargetId = null;
        character.InCombat = false;
        await Send(client, request, "movement.outcome",
            new MovementOutcomePayload(true, direction, $"You go {direction} to {Rooms[exit.To].Name}.", exit.To));
        await Send(client, request, "location.context", Location(character));
        await Send(client, request, "room.items", GroundItems(exit.To));
        await RoomEntitiesChangedAsync(exit.To, client, request);
        await RoomEntitiesChangedAsync(room.Id, client, request);
        await WeatherChangedAsync(client, room.Id);
    }

    /// <summary>Pushes the weather of the character's room when it is not that of the room it left.</summary>
    private static async Task WeatherChangedAsync(Client client, string leftRoomId)
    {
        if (WeatherOf(client.Character!.RoomId) is var weather && weather != WeatherOf(leftRoomId))
        {
            await Send(client, null, "weather.changed", new WeatherChangedPayload(weather.Condition, weather.Description));
        }
    }

    private static TargetRecord Target(Creature creature) =>
        new(creature.Data.Id, creature.Data.Name, creature.Data.Level, creature.Hp, creature.Data.MaxHp);

    /// <summary>The client shows only a kill from the result, so the refusal also goes out as combat output.</summary>
    private static async Task InvalidCombat(Client client, MessageEnvelope request, string? targetId, string error)
    {
        await Send(client, request, "combat.output", new CombatOutputPayload($"|r{error}|n"));
        await Send(client, request, "combat.result", new CombatResultPayload(false, targetId, null, 0, 0, false, error));
    }

    private static async Task AttackAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<TargetRequestPayload>(client, request) is { } attack)
        {
            var character = client.Character!;
            var weapon = character.Equipment.ContainsKey("weapon") ? 3 : 0;
            await StrikeAsync(client, request, attack.TargetId, 5 + character.Stats["strength"] / 2 + weapon, "hit");
        }
    }

    /// <summary>
    /// Hits a hostile creature in the room (the current target when none is named): it fights back
    /// until it dies, and a kill brings experience, quest progress, titles and reputation.
    /// </summary>
    private static async Task StrikeAsync(Client client, MessageEnvelope request, string? targetId, int damage, string verb, Action? pay = null)
    {
        var character = client.Character!;
        var foe = CreaturesIn(character.RoomId).FirstOrDefault(c => c.Data.Id == (targetId ?? character.TargetId));
        var refusal = character.Hp <= 0 ? "You are dead."
            : foe is null ? "There is no such target here."
            : !foe.Data.Hostile ? $"You cannot attack {foe.Data.Name}."
            : null;
        if (refusal is not null)
        {
            await InvalidCombat(client, request, targetId, refusal);
            return;
        }
        pay?.Invoke();
        if (character.TargetId != foe!.Data.Id)
        {
            character.TargetId = foe.Data.Id;
            await Send(client, request, "target.update", new TargetUpdatePayload(Target(foe)));
        }
        foe.Hp = Math.Max(0, foe.Hp - damage);
        var lines = new List<string> { $"|gYou {verb} {foe.Data.Name} for {damage} damage.|n" };
        var killed = foe.Hp == 0;
        character.InCombat = !killed;
        if (killed)
        {
            lines.Add($"|y{Capital(foe.Data.Name)} dies.|n");
            character.TargetId = null;
        }
        else
        {
            character.Hp = Math.Max(0, character.Hp - foe.Data.Damage);
            lines.Add($"|r{Capital(foe.Data.Name)} hits you for {foe.Data.Damage} damage.|n");
            if (character.Hp == 0)
            {
                lines.Add("|rYou die.|n");
                character.InCombat = false;
                character.TargetId = null;
            }
        }
        await Send(client, request, "combat.output", new CombatOutputPayload(string.Join("\n", lines)));
        await Send(client, request, "combat.result",
            new CombatResultPayload(true, foe.Data.Id, foe.Data.Name, foe.Hp, foe.Data.MaxHp, killed, null));
        if (killed)
        {
            await RewardAsync(client, request, foe);
        }
        await Send(client, request, "command.prompt", character.Prompt());
    }

    private static async Task RewardAsync(Client client, MessageEnvelope request, Creature foe)
    {
        var character = client.Character!;
        _ = RespawnLaterAsync(foe);
        character.Kills.Add(foe.Data.Id);
        var level = character.Level;
        character.Experience += foe.Data.Experience;
        character.UnspentPoints += 2 * (character.Level - level);
        await Send(client, request, "character.stats", StatsOf(character));
        foreach (var title in World.Titles.Where(t => t.Kill == foe.Data.Id && !character.Titles.Contains(t.TitleId)))
        {
            character.Titles.Add(title.TitleId);
            await Send(client, request, "title.earned", new TitleEarnedPayload(new TitleRecord(title.TitleId, title.Name)));
            await Send(client, request, "titles.snapshot", TitlesOf(character));
        }
        if (World.Factions.FirstOrDefault(f => f.FactionId == foe.Data.Faction) is { } faction)
        {
            var before = ReputationOf(character, faction).Standing;
            character.Reputation[faction.FactionId] += foe.Data.Reputation;
            var after = ReputationOf(character, faction);
            await Send(client, request, "reputation.changed", new ReputationChangedPayload(after, foe.Data.Reputation));
            if (after.Standing != before)
            {
                await Send(client, request, "standing.changed", new StandingChangedPayload(faction.FactionId, before, after.Standing));
            }
        }
        await RoomEntitiesChangedAsync(foe.RoomId, client, request);
    }

    private static async Task RespawnLaterAsync(Creature creature)
    {
        await Task.Delay(TimeSpan.FromSeconds(20));
        await Locked(async () =>
        {
            creature.Hp = creature.Data.MaxHp;
            await RoomEntitiesChangedAsync(creature.RoomId, null, null);
        });
    }

    private static async Task SkillAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<CombatSkillRequestPayload>(client, request) is not { } use)
        {
            return;
        }
        var character = client.Character!;
        var skill = World.Skills.FirstOrDefault(s => s.SkillId == use.SkillId);
        var mana = skill?.CostType == "mana";
        var refusal = skill is null ? "You don't know that skill."
            : skill.IsPassive ? $"{skill.Name} is always on."
            : character.Hp <= 0 ? "You are dead."
            : (mana ? character.Mana : character.Stamina) < skill.CostAmount ? $"Not enough {skill.CostType}."
            : null;
        if (refusal is not null)
        {
            await InvalidCombat(client, request, use.TargetId, refusal);
            return;
        }
        void Pay()
        {
            if (mana)
            {
                character.Mana -= skill!.CostAmount;
            }
            else
            {
                character.Stamina -= skill!.CostAmount;
            }
        }
        if (skill!.Damage > 0)
        {
            await StrikeAsync(client, request, use.TargetId, skill.Damage, "strike with " + skill.Name + " at", Pay);
            return;
        }
        Pay();
        character.Hp = Math.Min(character.MaxHp, character.Hp + skill.Heal);
        await Send(client, request, "combat.output", new CombatOutputPayload($"|gYou use {skill.Name} and recover {skill.Heal} health.|n"));
        await Send(client, request, "combat.result", new CombatResultPayload(true, null, null, 0, 0, false, null));
        await Send(client, request, "command.prompt", character.Prompt());
    }

    /// <summary>"flee" leaves the fight by the first open way; no other combat command is known.</summary>
    private static async Task CombatCommandAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<CombatCommandRequestPayload>(client, request) is not { } command)
        {
            return;
        }
        var character = client.Character!;
        var way = Rooms[character.RoomId].Exits.FirstOrDefault(e => DoorState(character.RoomId, e.Value) is null or "open").Key;
        var refusal = !command.Command.Trim().Equals("flee", StringComparison.OrdinalIgnoreCase)
            ? $"Unknown combat command '{Escape(command.Command)}'. Try: flee."
            : !character.InCombat ? "You are not fighting."
            : way is null ? "There is nowhere to run!"
            : null;
        await Send(client, request, "combat.output", new CombatOutputPayload(refusal is null ? $"|yYou flee {way}!|n" : $"|r{refusal}|n"));
        if (refusal is null)
        {
            await MoveAsync(client, request, way!);
        }
    }

    private static async Task TargetAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<TargetRequestPayload>(client, request) is { } select)
        {
            var character = client.Character!;
            var creature = CreaturesIn(character.RoomId).FirstOrDefault(c => c.Data.Id == select.TargetId);
            character.TargetId = creature?.Data.Id;
            await Send(client, request, "target.update", new TargetUpdatePayload(creature is null ? null : Target(creature)));
        }
    }

    private static async Task RespawnAsync(Client client, MessageEnvelope request)
    {
        var character = client.Character!;
        if (character.Hp > 0)
        {
            await InvalidCombat(client, request, null, "You are not dead.");
            return;
        }
        (character.Hp, character.Mana, character.Stamina) = (character.MaxHp, character.MaxMana, character.MaxStamina);
        var left = character.RoomId;
        character.RoomId = World.StartRoom;
        await Send(client, request, "movement.outcome",
            new MovementOutcomePayload(true, string.Empty, $"You wake up in {Rooms[World.StartRoom].Name}.", World.StartRoom));
        await SendRoomAsync(client, request);
        await Send(client, request, "command.prompt", character.Prompt());
        await WeatherChangedAsync(client, left);
    }

    private static Task ItemResult(Client client, MessageEnvelope request, bool valid, string text) =>
        Send(client, request, "item.action.result", new ItemActionResultPayload(valid, valid ? null : text, valid ? text : null));

    /// <summary>A pickup or drop; a quantity of 0 or less moves the whole stack.</summary>
    private static async Task TransferAsync(Client client, MessageEnvelope request, bool pickUp)
    {
        if (await ReadAsync<ItemRequestPayload>(client, request) is not { } move)
        {
            return;
        }
        var character = client.Character!;
        var ground = RoomItems[character.RoomId];
        var (from, to) = pickUp ? (ground, character.Inventory) : (character.Inventory, ground);
        var have = from.GetValueOrDefault(move.ItemId);
        var quantity = move.Quantity <= 0 ? have : move.Quantity;
        if (have == 0 || quantity > have)
        {
            await ItemResult(client, request, false, have == 0 ? pickUp ? "That is not here." : "You don't have that." : $"There are only {have}.");
            return;
        }
        Add(from, move.ItemId, -quantity);
        Add(to, move.ItemId, quantity);
        await ItemResult(client, request, true,
            $"You {(pickUp ? "pick up" : "drop")} {Items[move.ItemId].Name}{(quantity > 1 ? $" (x{quantity})" : string.Empty)}.");
        await Send(client, request, "inventory.snapshot", Inventory(character));
        foreach (var player in PlayersIn(character.RoomId))
        {
            await Send(player, player == client ? request : null, "room.items", GroundItems(character.RoomId));
        }
    }

    private static async Task UseAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<ItemRequestPayload>(client, request) is not { } use)
        {
            return;
        }
        var character = client.Character!;
        var item = character.Inventory.ContainsKey(use.ItemId) ? Items[use.ItemId] : null;
        if (item is null || item.Heal <= 0)
        {
            await ItemResult(client, request, false, item is null ? "You don't have that." : $"You can't use {item.Name}.");
            return;
        }
        Add(character.Inventory, item.Id, -1);
        character.Hp = Math.Min(character.MaxHp, character.Hp + item.Heal);
        await ItemResult(client, request, true, $"You use {item.Name} and recover {item.Heal} health.");
        await Send(client, request, "inventory.snapshot", Inventory(character));
        await Send(client, request, "command.prompt", character.Prompt());
    }

    private static async Task ExamineAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<ItemRequestPayload>(client, request) is { } examine)
        {
            var character = client.Character!;
            var seen = examine.IsInInventory
                ? character.Inventory.ContainsKey(examine.ItemId) || character.Equipment.ContainsValue(examine.ItemId)
                : RoomItems[character.RoomId].ContainsKey(examine.ItemId);
            var text = seen ? $"{Capital(Items[examine.ItemId].Name)}: {Items[examine.ItemId].Description}" : "You see no such thing.";
            await ItemResult(client, request, seen, text);
            // The client shows an item result only when it fails, so the description also goes out as text.
            if (seen)
            {
                await Send(client, request, "text.output", new TextOutputPayload(request.CorrelationId, text));
            }
        }
    }

    /// <summary>An equip names the item (what the slot held goes back to the pack); an unequip names the slot.</summary>
    private static async Task WearAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<EquipmentRequestPayload>(client, request) is not { } wear)
        {
            return;
        }
        var character = client.Character!;
        var item = wear.ItemId is not null && character.Inventory.ContainsKey(wear.ItemId) ? Items[wear.ItemId] : null;
        var slot = wear.ItemId is null ? wear.Slot ?? string.Empty : item?.Slot;
        var refusal = wear.ItemId is null
            ? character.Equipment.ContainsKey(slot!) ? null : "Nothing is worn there."
            : item is null ? "You don't have that."
            : slot is null ? $"You can't wear {item.Name}."
            : null;
        if (refusal is not null)
        {
            await ItemResult(client, request, false, refusal);
            return;
        }
        if (character.Equipment.Remove(slot!, out var worn))
        {
            Add(character.Inventory, worn, 1);
        }
        if (item is not null)
        {
            Add(character.Inventory, item.Id, -1);
            character.Equipment[slot!] = item.Id;
        }
        await ItemResult(client, request, true, item is null ? $"You remove {Items[worn!].Name}." : $"You wear {item.Name}.");
        await Send(client, request, "inventory.snapshot", Inventory(character));
        await Send(client, request, "equipment.snapshot", Equipment(character));
    }

    private static async Task AllocateAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<CharacterPointsAllocationRequestPayload>(client, request) is not { } allocation)
        {
            return;
        }
        var character = client.Character!;
        var caps = World.Stats.ToDictionary(s => s.StatId, s => s.Cap);
        var entries = allocation.Allocations ?? [];
        var refusal = entries.Count == 0 || entries.Any(a => a.Points <= 0 || !caps.ContainsKey(a.StatId))
            ? "Name each stat and at least one point for it."
            : entries.Sum(a => a.Points) > character.UnspentPoints ? $"You have only {character.UnspentPoints} points to spend."
            : entries.GroupBy(a => a.StatId).Any(g => character.Stats[g.Key] + g.Sum(a => a.Points) > caps[g.Key])
                ? "That would raise a stat past its cap."
            : null;
        if (refusal is not null)
        {
            await ServiceResult(client, request, "character.points", false, refusal);
            return;
        }
        foreach (var entry in entries)
        {
            character.Stats[entry.StatId] += entry.Points;
            character.UnspentPoints -= entry.Points;
        }
        await Send(client, request, "character.stats", StatsOf(character));
    }

    /// <summary>Sends every member, and those who just left, their party status and roster.</summary>
    private static async Task PartyChangedAsync(Party party, IEnumerable<Character> left)
    {
        foreach (var member in party.Members.Concat(left))
        {
            if (ClientOf(member) is { } client)
            {
                await Send(client, null, "party.status", PartyStatusOf(member));
                await Send(client, null, "party.roster", PartyRosterOf(member));
            }
        }
    }

    private static async Task PartySayAsync(Party party, string text)
    {
        foreach (var member in party.Members)
        {
            if (ClientOf(member) is { } client)
            {
                await Send(client, null, "text.output", new TextOutputPayload(null, "|g[Party]|n " + text, "Party"));
            }
        }
    }

    /// <summary>A party left with one member is over.</summary>
    private static async Task RemoveFromPartyAsync(Party party, Character leaving, string text)
    {
        await PartySayAsync(party, text);
        party.Members.Remove(leaving);
        leaving.Party = null;
        List<Character> left = [leaving];
        if (party.Members.Count == 1)
        {
            party.Members[0].Party = null;
            left.Add(party.Members[0]);
            party.Members.Clear();
        }
        else if (party.Leader == leaving)
        {
            party.Leader = party.Members[0];
        }
        await PartyChangedAsync(party, left);
    }

    private static async Task PartyAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<PartyRequestPayload>(client, request) is not { } ask)
        {
            return;
        }
        var character = client.Character!;
        var party = character.Party;
        var action = request.MessageType["party.".Length..^".request".Length];
        var target = Players().Select(c => c.Character!).FirstOrDefault(c => c.Name.Equals(ask.TargetId, StringComparison.OrdinalIgnoreCase));
        var member = party?.Members.FirstOrDefault(m => m.Name.Equals(ask.TargetId, StringComparison.OrdinalIgnoreCase));
        var invited = Invitations.TryGetValue(ask.InvitationId ?? string.Empty, out var invitation) && invitation.To == character;
        var leading = party is not null && party.Leader == character;
        var refusal = action switch
        {
            "invite" => target is null || target == character ? "No one by that name is online."
                : target.Party is not null ? $"{target.Name} is already in a party."
                : party is not null && !leading ? "Only the party leader can invite." : null,
            "invite.respond" => !invited ? "There is no such invitation."
                : ask.Accept && party is not null ? "You are already in a party." : null,
            "kick" or "transfer" => !leading ? "Only the party leader can do that."
                : member is null || member == character ? "No such member." : null,
            "disband" => !leading ? "Only the party leader can do that." : null,
            "leave" => party is null ? "You are not in a party." : null,
            "chat" => party is null ? "You are not in a party." : string.IsNullOrWhiteSpace(ask.Text) ? "Say what?" : null,
            _ => null
        };
        if (refusal is not null)
        {
            await ServiceResult(client, request, "party." + action, false, refusal);
            return;
        }
        switch (action)
        {
            case "status":
                await Send(client, request, "party.status", PartyStatusOf(character));
                break;
            case "roster":
                await Send(client, request, "party.roster", PartyRosterOf(character));
                break;
            case "invite":
                var id = Guid.NewGuid().ToString("N");
                Invitations[id] = (character, target!);
                await Send(ClientOf(target!)!, null, "party.invitation", new PartyInvitationPayload(id, character.Name));
                await ServiceResult(client, request, "party.invite", true, $"You invite {target!.Name} to your party.");
                break;
            case "invite.respond":
                Invitations.Remove(ask.InvitationId!);
                var inviter = invitation.From;
                if (!ask.Accept)
                {
                    await ServiceResult(client, request, "party.invite.respond", true, "You decline the invitation.");
                    break;
                }
                var joined = inviter.Party ??= new Party(inviter);
                joined.Members.Add(character);
                character.Party = joined;
                await PartySayAsync(joined, $"{character.Name} joins the party.");
                await PartyChangedAsync(joined, []);
                break;
            case "leave":
                await RemoveFromPartyAsync(party!, character, $"{character.Name} leaves the party.");
                break;
            case "kick":
                await RemoveFromPartyAsync(party!, member!, $"{member!.Name} is removed from the party.");
                break;
            case "transfer":
                party!.Leader = member!;
                await PartySayAsync(party, $"{member!.Name} now leads the party.");
                await PartyChangedAsync(party, []);
                break;
            case "disband":
                await PartySayAsync(party!, "The party is disbanded.");
                var members = party!.Members.ToList();
                party.Members.Clear();
                members.ForEach(m => m.Party = null);
                await PartyChangedAsync(party, members);
                break;
            case "chat":
                await Send(client, request, "party.chat.tag", new PartyChatTagPayload(request.CorrelationId, "party " + ask.Text, false));
                await PartySayAsync(party!, $"{character.Name}: {Escape(ask.Text!)}");
                break;
        }
    }

    private static async Task QuestAsync(Client client, MessageEnvelope request)
    {
        var character = client.Character!;
        var action = request.MessageType.Split('.')[1];
        if (action != "snapshot")
        {
            if (await ReadAsync<QuestRequestPayload>(client, request) is not { } ask)
            {
                return;
            }
            var quest = World.Quests.FirstOrDefault(q => q.Id == ask.QuestId);
            var status = quest is null ? null : character.Quests.GetValueOrDefault(quest.Id, "available");
            var refusal = quest is null ? "There is no such quest."
                : action == "accept" ? status == "available" ? null : "You cannot take that quest now."
                : status != "active" ? "You are not on that quest."
                : action == "complete" && !character.Kills.Contains(quest.Kill)
                    ? $"You have not slain {World.Creatures.Single(c => c.Id == quest.Kill).Name} yet."
                : null;
            if (refusal is not null)
            {
                await ServiceResult(client, request, "quest." + action, false, refusal);
                return;
            }
            if (action == "accept")
            {
                // Only kills made while the quest is active count.
                character.Kills.Remove(quest!.Kill);
            }
            if (action == "abandon")
            {
                character.Quests.Remove(quest!.Id);
            }
            else
            {
                character.Quests[quest!.Id] = action == "accept" ? "active" : "completed";
            }
            character.Gold += action == "complete" ? quest.Gold : 0;
            await ServiceResult(client, request, "quest." + action, true, $"Quest {action switch { "accept" => "accepted", "abandon" => "abandoned", _ => "completed" }}: {quest.Name}.");
            if (action == "complete")
            {
                await Send(client, request, "inventory.snapshot", Inventory(character));
            }
        }
        await Send(client, request, "quest.snapshot", QuestsOf(character));
    }

    /// <summary>Only the shop in the character's room trades; it buys back at half its price.</summary>
    private static async Task ShopAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<ShopRequestPayload>(client, request) is not { } ask)
        {
            return;
        }
        var character = client.Character!;
        var here = Rooms[character.RoomId].Shop;
        var shop = World.Shops.FirstOrDefault(s => s.Id == here && (ask.ShopId ?? here) == here);
        var action = request.MessageType.Split('.')[1];
        if (shop is null)
        {
            await ServiceResult(client, request, "shop." + action, false, "There is no shop here.");
            return;
        }
        if (action == "snapshot")
        {
            await Send(client, request, "shop.snapshot", new ShopSnapshotPayload(shop.Id, shop.Name,
                shop.Items.Select(i => new ShopItemRecord(i, Items[i].Name, Items[i].Price)).ToList()));
            return;
        }
        var buying = action == "buy";
        var quantity = Math.Max(1, ask.Quantity);
        var item = Items.GetValueOrDefault(ask.ItemId ?? string.Empty);
        var price = item is null ? 0 : (buying ? item.Price : Math.Max(1, item.Price / 2)) * quantity;
        var refusal = item is null ? "No such item."
            : buying && !shop.Items.Contains(item.Id) ? $"{shop.Name} does not sell that."
            : buying && character.Gold < price ? $"You need {price} gold."
            : !buying && character.Inventory.GetValueOrDefault(item.Id) < quantity ? "You don't have that many."
            : null;
        if (refusal is not null)
        {
            await ServiceResult(client, request, "shop." + action, false, refusal);
            return;
        }
        character.Gold += buying ? -price : price;
        Add(character.Inventory, item!.Id, buying ? quantity : -quantity);
        await ServiceResult(client, request, "shop." + action, true, $"You {action} {item.Name} (x{quantity}) for {price} gold.");
        await Send(client, request, "inventory.snapshot", Inventory(character));
    }

    private static async Task BankAsync(Client client, MessageEnvelope request)
    {
        var character = client.Character!;
        var action = request.MessageType.Split('.')[1];
        if (!Rooms[character.RoomId].Bank)
        {
            await ServiceResult(client, request, "bank." + action, false, "There is no bank here.");
            return;
        }
        if (action != "snapshot")
        {
            if (await ReadAsync<BankRequestPayload>(client, request) is not { } ask)
            {
                return;
            }
            var deposit = action == "deposit";
            if (ask.Amount <= 0 || ask.Amount > (deposit ? character.Gold : character.BankGold))
            {
                await ServiceResult(client, request, "bank." + action, false,
                    ask.Amount <= 0 ? "Name an amount above 0." : "You don't have that much.");
                return;
            }
            var change = deposit ? ask.Amount : -ask.Amount;
            character.Gold -= change;
            character.BankGold += change;
            await ServiceResult(client, request, "bank." + action, true, $"You {action} {ask.Amount} gold.");
            await Send(client, request, "inventory.snapshot", Inventory(character));
        }
        await Send(client, request, "bank.snapshot", new BankSnapshotPayload(character.BankGold, character.Gold));
    }

    /// <summary>Opens, closes, locks or unlocks a door; both its rooms see the change.</summary>
    private static async Task DoorAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<DoorActionRequestPayload>(client, request) is not { } ask)
        {
            return;
        }
        var character = client.Character!;
        var direction = ask.Direction.Trim().ToLowerInvariant();
        var action = ask.Action.Trim().ToLowerInvariant();
        var state = Rooms[character.RoomId].Exits.TryGetValue(direction, out var exit) ? DoorState(character.RoomId, exit) : null;
        var next = (action, state) switch
        {
            ("open", "closed") => "open",
            ("close", "open") => "closed",
            ("lock", "closed") => "locked",
            ("unlock", "locked") => "closed",
            _ => null
        };
        if (next is null)
        {
            await ServiceResult(client, request, "door." + action, false,
                state is null ? "There is no door there." : $"You can't {action} a door that is {state}.");
            return;
        }
        Doors[DoorKey(character.RoomId, exit!.To)] = next;
        await ServiceResult(client, request, "door." + action, true, $"You {action} the door {direction}.");
        foreach (var player in PlayersIn(character.RoomId).Concat(PlayersIn(exit.To)))
        {
            await Send(player, player == client ? request : null, "location.context", Location(player.Character!));
        }
    }

    private static Task WhoAsync(Client client, MessageEnvelope request) =>
        Send(client, request, "who.list", new WhoListPayload(Players()
            .Select(c => new WhoEntryRecord(c.Character!.Name, c.Character.Level, TitlesOf(c.Character).ActiveTitle)).ToList()));

    /// <summary>A page of the rooms of an area (the character's by default), on one level when Z is given.</summary>
    private static async Task MapAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<MapSnapshotRequestPayload>(client, request) is { } ask)
        {
            var area = ask.AreaId ?? Rooms[client.Character!.RoomId].Area;
            var rooms = World.Rooms.Where(r => r.Area == area && (ask.Z is null || r.Z == ask.Z)).ToList();
            var offset = Math.Max(0, ask.Offset);
            var page = rooms.Skip(offset).Take(ask.Limit ?? rooms.Count)
                .Select(r => new MapRoomRecord(r.Id, r.Name, r.X, r.Y, r.Z, r.Exits.Keys.ToList())).ToList();
            await Send(client, request, "map.snapshot", new MapSnapshotPayload(area, offset, rooms.Count, page));
        }
    }

    /// <summary>A shortest way between two rooms, searched breadth first over the exits.</summary>
    private static async Task RouteAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<MapRouteRequestPayload>(client, request) is not { } ask)
        {
            return;
        }
        var previous = new Dictionary<string, (string Room, string Direction)>();
        var queue = new Queue<string>(Rooms.ContainsKey(ask.FromRoomId) ? [ask.FromRoomId] : []);
        while (queue.TryDequeue(out var room) && room != ask.ToRoomId)
        {
            foreach (var (direction, exit) in Rooms[room].Exits)
            {
                if (exit.To != ask.FromRoomId && previous.TryAdd(exit.To, (room, direction)))
                {
                    queue.Enqueue(exit.To);
                }
            }
        }
        var steps = new List<string>();
        for (var at = ask.ToRoomId; previous.TryGetValue(at, out var step); at = step.Room)
        {
            steps.Insert(0, step.Direction);
        }
        var found = Rooms.ContainsKey(ask.FromRoomId) && (ask.FromRoomId == ask.ToRoomId || steps.Count > 0);
        await Send(client, request, "map.route", new MapRoutePayload(ask.FromRoomId, ask.ToRoomId, found, steps,
            found ? $"{steps.Count} step(s): {string.Join(", ", steps)}." : "No way is known between those rooms."));
    }

    /// <summary>Keeps the player's favourites and custom stations; each custom station needs an http(s) address.</summary>
    private static async Task RadioAsync(Client client, MessageEnvelope request)
    {
        if (await ReadAsync<RadioPreferencesSetRequestPayload>(client, request) is not { } ask)
        {
            return;
        }
        var bad = (ask.CustomStations ?? []).FirstOrDefault(s =>
            !Uri.TryCreate(s.StreamUrl, UriKind.Absolute, out var uri) || uri.Scheme is not ("http" or "https"));
        if (bad is not null)
        {
            await Send(client, request, "radio.preferences.set.result",
                new RadioPreferencesSetResultPayload(false, $"{bad.Name} has no valid stream address.", null));
            return;
        }
        client.Character!.RadioPreferences = new RadioPreferencesPayload(ask.FavoriteStationIds ?? [], ask.CustomStations ?? []);
        await Send(client, request, "radio.preferences.set.result",
            new RadioPreferencesSetResultPayload(true, null, client.Character.RadioPreferences));
    }

    /// <summary>The "title" command: lists the earned titles, or shows the one named.</summary>
    private static async Task<string> TitleAsync(Client client, string rest)
    {
        var character = client.Character!;
        var titles = TitlesOf(character).Titles ?? [];
        if (rest.Length == 0)
        {
            return "|wYour titles:|n " + string.Join(", ", titles.Select(t => $"{t.Name} ({t.TitleId})"));
        }
        var title = titles.FirstOrDefault(t =>
            t.TitleId.Equals(rest, StringComparison.OrdinalIgnoreCase) || t.Name.Equals(rest, StringComparison.OrdinalIgnoreCase));
        if (title is null)
        {
            await Send(client, null, "title.result", new TitleResultPayload(false, "You have not earned that title."));
            return "|rYou have not earned that title.|n";
        }
        character.ActiveTitleId = title.TitleId;
        await Send(client, null, "title.selected", new TitleSelectedPayload(title.TitleId, title.Name));
        return $"|wYou are now known as {character.Name} {title.Name}.|n";
    }
}

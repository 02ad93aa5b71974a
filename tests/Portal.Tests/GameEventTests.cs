/*
 * Sends each kind of game request through its client service over a live connection. Each test
 * then checks that GameEventService routes the answers to the right callback or state object of a
 * GameClient. Most tests log in, sometimes Forget the pushes from login, send requests, and then
 * wait on recorded values or poll state with WaitUntilAsync. Party tests use two clients on one
 * server to watch both sides. The chat test delays the event loop so its tracking is in place
 * before any reply is handled.
 */
using Portal.Protocol;
using Portal.Services;
using Portal.State;

namespace Portal.Tests;

/// <summary>Each game request family against the stand-in, its answer landing where the client keeps it.</summary>
[Collection(GameServerCollection.Name)]
public sealed class GameEventTests(GameServerFixture server)
{
    [Fact]
    public async Task MoveGivesItsOutcomeAndTheNewRoom()
    {
        await using var alice = await GameClient.LogInAsync(server, "alice", "wonderland");
        var here = await alice.WaitForAsync<LocationContextPayload>("onLocationContext");
        // Picks the first exit with no door or an open one, so the move can succeed.
        var (direction, exit) = here.Exits!.First(e => e.Value.Door is null or "open");
        // Forget drops the login's location, so the next location wait sees the new room.
        alice.Forget();

        await new MovementService(alice.Connection).SendDirectionAsync(direction);

        Assert.StartsWith("You go " + direction, await alice.WaitForAsync<string>("onMovementOutcome"));
        // The new location must be the room that exit leads to.
        Assert.Equal(exit.ToRoomId, (await alice.WaitForAsync<LocationContextPayload>("onLocationContext")).RoomId);
        // Waits for a room snapshot that lists the logged-in character.
        await alice.WaitForAsync<IReadOnlyList<RoomEntityRecord>>("onRoomEntitiesSnapshot", e => e.Any(x => x.Name == "Alys"));
    }

    [Fact]
    public async Task AttackGivesCombatOutputAndResultAndUpdatesTheTarget()
    {
        await using var carol = await GameClient.LogInAsync(server, "carol", "cardinal");
        var movement = new MovementService(carol.Connection);
        // South, open the south door, then south again, to reach the field room.
        await movement.SendDirectionAsync("south");
        await new ServiceInteractionService(carol.Connection).DoorActionAsync("south", "open");
        await movement.SendDirectionAsync("south");
        await carol.WaitForAsync<LocationContextPayload>("onLocationContext", l => l.RoomId == "field");
        // The field has weather of its own.
        await carol.WaitForAsync<WeatherChangedPayload>("onWeatherChanged");

        await new CombatService(carol.Connection).SendAttackAsync("wolf");

        // The tuple type matches what Note records for onCombatResult exactly; otherwise OfType
        // would never find it.
        var (result, targetName) = await carol.WaitForAsync<(CombatResultPayload, string)>("onCombatResult");
        // InCombat is set later by a prompt, so it is polled rather than asserted.
        await GameClient.WaitUntilAsync(() => carol.Character.InCombat);
        Assert.True(result.Valid);
        Assert.Equal(carol.Target.Name, targetName);
        // The target takes its id and hit points from the combat result and is not dead.
        Assert.Equal(("wolf", result.TargetHp, false), (carol.Target.TargetId, carol.Target.Hp, carol.Target.IsDead));
        Assert.Contains(carol.Chat.Messages, m => m.Channel == ChatChannel.Combat);
    }

    [Fact]
    public async Task EquipAndDropComeBackAsInventoryEquipmentAndGroundSnapshots()
    {
        await using var dave = await GameClient.LogInAsync(server, "dave", "diver");
        // Login pushes include inventory snapshots, so they are dropped before equipping.
        dave.Forget();

        await new EquipmentService(dave.Connection).SendEquipAsync("sword");
        var equipped = await dave.WaitForAsync<IReadOnlyList<EquippedItemRecord>>("onEquipmentSnapshot");
        var inventory = await dave.WaitForAsync<InventorySnapshotPayload>("onInventorySnapshot");
        // Forget again, so the next inventory wait sees the snapshot sent after the drop.
        dave.Forget();
        await new ItemService(dave.Connection).SendDropAsync("bread", 1);
        var ground = await dave.WaitForAsync<RoomItemsSnapshotPayload>("onRoomItemsSnapshot");
        await dave.WaitForAsync<InventorySnapshotPayload>("onInventorySnapshot");

        Assert.Contains(equipped, e => e.ItemId == "sword");
        // The inventory from the equip no longer holds the equipped item.
        Assert.DoesNotContain(inventory.Items!, i => i.ItemId == "sword");
        Assert.Contains(ground.Items!, i => i.ItemId == "bread");
    }

    [Fact]
    public async Task AnExaminedItemsDescriptionAndARefusedAttacksReasonReachTheTerminal()
    {
        await using var bob = await GameClient.LogInAsync(server, "bob", "builder");

        // Both answers reach the terminal as chat lines. The refused attack's reason goes to the
        // combat channel.
        await new ItemService(bob.Connection).SendExamineAsync("sword", isInInventory: true);
        await new CombatService(bob.Connection).SendAttackAsync("wolf");

        await GameClient.WaitUntilAsync(() => bob.Chat.Messages.Any(m => m.Text == "A short sword: A plain iron blade."));
        await GameClient.WaitUntilAsync(() => bob.Chat.Messages.Any(m => m.Channel == ChatChannel.Combat && m.Text.Contains("There is no such target here.")));
    }

    [Fact]
    public async Task PartyInviteJoinChatAndLeaveReachBothPartyStates()
    {
        await using var alice = await GameClient.LogInAsync(server, "alice", "wonderland");
        await using var bob = await GameClient.LogInAsync(server, "bob", "builder");

        await new PartyService(alice.Connection).InviteAsync("Borin");
        // The invitation arrives on the second client's party state along with the inviter's name.
        await GameClient.WaitUntilAsync(() => bob.Party.PendingInvitationId is not null);
        Assert.Equal("Alys", bob.Party.PendingInviterName);
        await new PartyService(bob.Connection).RespondToInviteAsync(bob.Party.PendingInvitationId!, accept: true);
        // Both the status list and the roster must reach two members; they are updated separately.
        await GameClient.WaitUntilAsync(() => alice.Party.StatusMembers.Count == 2 && alice.Party.Roster.Count == 2);
        Assert.Equal("Alys", alice.Party.LeaderName);
        Assert.Contains(alice.Party.StatusMembers, m => m.CharacterName == "Borin" && !m.IsLeader && m.Online);
        await GameClient.WaitUntilAsync(() => bob.Party.InParty);

        await new PartyService(bob.Connection).SendChatAsync("hello");
        await GameClient.WaitUntilAsync(() => alice.Chat.Messages.Any(m => m.Channel == ChatChannel.Party && m.Text.Contains("hello")));
        // The sender sees their own party line as a command echo through the party-tagged chat
        // callback.
        await GameClient.WaitUntilAsync(() => bob.Chat.Messages.Any(m => m.IsCommandEcho && m.Text.Contains("hello")));

        await new PartyService(bob.Connection).LeaveAsync();
        // Leaving a two-member party ends it for both sides.
        await GameClient.WaitUntilAsync(() => !alice.Party.InParty && !bob.Party.InParty);
        Assert.Empty(alice.Party.StatusMembers);
    }

    [Fact]
    public async Task QuestAcceptLandsInTheServiceSinkAndAnUnearnedCompleteIsRefused()
    {
        await using var alice = await GameClient.LogInAsync(server, "alice", "wonderland");
        var quests = new QuestService(alice.Connection);

        await quests.SendAcceptAsync("wolf-hunt");
        await quests.SendCompleteAsync("wolf-hunt");
        // The accept and complete results arrive separately, so the test waits for both before
        // reading the sink.
        await GameClient.WaitUntilAsync(() => alice.Services.Received.OfType<ServiceResultPayload>().Count() == 2);

        var snapshot = alice.Services.Received.OfType<QuestSnapshotPayload>().Single();
        Assert.Equal("active", snapshot.Quests!.Single(q => q.QuestId == "wolf-hunt").Status);
        // The queue's arrival order shows the accept succeeding and the complete being refused.
        Assert.Equal([("quest.accept", true), ("quest.complete", false)],
            alice.Services.Received.OfType<ServiceResultPayload>().Select(r => (r.Action, r.Success)));
    }

    [Fact]
    public async Task ShopSnapshotAndPurchaseReachTheSinkAndTheInventory()
    {
        await using var erin = await GameClient.LogInAsync(server, "erin", "emerald");
        erin.Forget();
        // Moving north puts the character at the stall the purchase names.
        await new MovementService(erin.Connection).SendDirectionAsync("north");
        var shop = new ServiceInteractionService(erin.Connection);

        await shop.RequestShopAsync(null);
        await shop.BuyAsync("stall", "bread", 2);

        var inventory = await erin.WaitForAsync<InventorySnapshotPayload>("onInventorySnapshot");
        Assert.Contains(inventory.Items!, i => i.ItemId == "bread");
        Assert.Contains(erin.Services.Received.OfType<ShopSnapshotPayload>().Single().Items!, i => i.ItemId == "bread");
        Assert.Contains(erin.Services.Received.OfType<ServiceResultPayload>(), r => r.Action == "shop.buy" && r.Success);
    }

    [Fact]
    public async Task MapPagesAndARouteLandInTheMapState()
    {
        await using var bob = await GameClient.LogInAsync(server, "bob", "builder");
        var map = new MapService(bob.Connection);

        // Two requests that differ only in the third argument, 0 then 3. Once the route has
        // arrived, Rooms must hold the area's full TotalRooms.
        await map.RequestSnapshotAsync(null, null, 0, 3);
        await map.RequestSnapshotAsync(null, null, 3, 3);
        // No service call is used for the route; it is sent as a raw request.
        await bob.SendAsync("map.route.request", new MapRouteRequestPayload("field", "market"));

        await GameClient.WaitUntilAsync(() => bob.Map.RouteSteps.Count > 0);
        Assert.NotNull(bob.Map.AreaId);
        Assert.Equal(bob.Map.TotalRooms, bob.Map.Rooms.Count);
    }

    [Fact]
    public async Task ChatEchoesASentCommandOnceAndKeepsARosterSyncsOutput()
    {
        // The answers are handled only once the command is tracked, however busy the machine.
        await using var alice = await GameClient.LogInAsync(server, "alice", "wonderland", startEvents: false);

        // As PortalBootstrap.SendPartyRosterRequestAsync tracks it.
        var sent = await new CommandService(alice.Connection).SendCommandAsync("party list");
        // The same id is tracked as the user's command and as a roster sync before the loop
        // starts, so neither answer can arrive untracked.
        alice.Chat.TrackSent(sent.Value, "party list", ChatCommandPurpose.UserCommand);
        alice.Chat.TrackSent(sent.Value, "party list", ChatCommandPurpose.PartyRosterSync);
        alice.Events.Start(CancellationToken.None);

        await GameClient.WaitUntilAsync(() => alice.Chat.HasPartyRoster);
        await GameClient.WaitUntilAsync(() => alice.Chat.Messages.Any(m => m.Channel == ChatChannel.System && m.Text.EndsWith("st>")));
        // Two trackings of one id still give a single echo.
        Assert.Single(alice.Chat.Messages, m => m.IsCommandEcho && m.Text == "> party list");
        // The roster text also shows up as an ordinary output line.
        Assert.Contains(alice.Chat.Messages, m => !m.IsCommandEcho && m.Text == alice.Chat.PartyRosterText);
    }

    [Fact]
    public async Task ProtocolErrorAndDisconnectReasonReachTheirCallbacks()
    {
        await using var dave = await GameClient.LogInAsync(server, "dave", "diver");

        // An unknown message type is answered with a protocol error, not a dropped connection.
        await dave.SendAsync("no.such.request", new EmptyRequestPayload());
        await dave.WaitForAsync<ProtocolErrorPayload>("onProtocolError");
        await new CommandService(dave.Connection).SendCommandAsync("quit");
        var reason = await dave.WaitForAsync<string>("onDisconnectReasonChanged");

        // quit ends the session and the disconnect reason carries this prefix.
        Assert.StartsWith("Disconnected: ", reason);
    }
}

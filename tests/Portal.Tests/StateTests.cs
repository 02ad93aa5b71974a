/*
 * Exercises the client-side state objects on their own, feeding them protocol payloads and
 * checking the resulting properties and change notifications. The state objects cover party, chat,
 * target, map and social. Each test builds its own fresh object, so no test depends on another.
 */
using Portal.Protocol;
using Portal.State;

namespace Portal.Tests;

/// <summary>The rules of the state objects that the windows and the event service rest on.</summary>
public sealed class StateTests
{
    [Fact]
    public void LeavingAPartyEmptiesMembersAndRosterBeforeInPartyChanges()
    {
        var party = new PartyState();
        party.ApplyStatus(new PartyStatusPayload(true, "Alys",
            [new("alys", "Alys", true, 10, 10, 0, 0, null, false, true), new("borin", "Borin", false, 8, 10, 0, 0, null, false, true)]));
        party.ApplyRoster(new PartyRosterPayload([new("alys", "Alys", null, 3, null, null)]));
        // Records the property name together with both collection counts at the moment each
        // notification fires. This shows what listeners can observe mid-update.
        var seen = new List<(string?, int, int)>();
        party.PropertyChanged += (_, e) => seen.Add((e.PropertyName, party.StatusMembers.Count, party.Roster.Count));

        party.ApplyStatus(new PartyStatusPayload(false, null, null));

        Assert.False(party.InParty);
        // The last notification is InParty, and by then both members and roster already read zero.
        // Listeners reacting to InParty never see stale rows.
        Assert.Equal((nameof(PartyState.InParty), 0, 0), seen.Last());
    }

    [Fact]
    public void ScrollbackKeepsOnlyTheNewestLines()
    {
        // With a limit of 2, the third append evicts "one". An error notice is kept like any other
        // line.
        var chat = new ChatState { ScrollbackLimit = 2 };

        chat.AppendLocalNotice("one");
        chat.AppendLocalNotice("two");
        chat.AppendLocalNotice("three", isError: true);

        Assert.Equal(["two", "three"], chat.Messages.Select(m => m.Text));
    }

    [Fact]
    public void CombatResultChangesOnlyTheCurrentTargetAndAKillMarksItDead()
    {
        var target = new TargetStats();
        target.Apply(new TargetRecord("wolf", "a grey wolf", 2, 30, 30));

        // The result names a different id ("rat"), so the tracked target keeps its 30 HP.
        target.ApplyCombatResult(new CombatResultPayload(true, "rat", "a rat", 1, 5, false, null));
        var hpAfterOther = target.Hp;
        target.ApplyCombatResult(new CombatResultPayload(true, "wolf", "a grey wolf", 0, 30, true, null));

        Assert.Equal(30, hpAfterOther);
        Assert.Equal((0, true), (target.Hp, target.IsDead));
    }

    [Fact]
    public void MapPagesAddUpAFirstPageRestartsAndAFailedRouteClearsTheLastOne()
    {
        var map = new MapState();
        MapRoomRecord Room(string id) => new(id, id, 0, 0, 0, null);

        map.ApplySnapshot(new MapSnapshotPayload("town", 0, 3, [Room("a"), Room("b")]));
        // This page repeats "b", so only "c" is added, giving a, b, c rather than a, b, b, c.
        map.ApplySnapshot(new MapSnapshotPayload("town", 2, 3, [Room("b"), Room("c")]));
        var paged = map.Rooms.Select(r => r.RoomId).ToList();
        // A page with 0 as its second argument starts the list over, leaving only "c".
        map.ApplySnapshot(new MapSnapshotPayload("town", 0, 1, [Room("c")]));
        map.ApplyMapRoute(new MapRoutePayload("a", "c", true, ["north"], null));
        // The first route set one step ("north"). The failed route then empties RouteSteps instead
        // of keeping it.
        map.ApplyMapRoute(new MapRoutePayload("a", "x", false, null, "No way is known."));

        Assert.Equal(["a", "b", "c"], paged);
        Assert.Equal(["c"], map.Rooms.Select(r => r.RoomId));
        Assert.Empty(map.RouteSteps);
    }

    [Fact]
    public void ActivityFeedShowsTheNewestFirstAndDropsTheOldest()
    {
        var social = new SocialState();

        // The loop runs MaxActivities + 1 times. The oldest entry, foe 0, is pushed out, and foe 1
        // ends up last.
        for (var i = 0; i <= SocialState.MaxActivities; i++)
        {
            social.LogActivity("activity_combat.png", "Defeated foe " + i);
        }

        Assert.Equal(SocialState.MaxActivities, social.Activities.Count);
        Assert.Equal("Defeated foe 50", social.Activities[0].Text);
        Assert.Equal("Defeated foe 1", social.Activities[^1].Text);
    }
}

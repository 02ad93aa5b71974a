using System.Collections.Generic;
using Portal.Protocol;

namespace Portal.State;

/// <summary>One member of the party as the party status reports it.</summary>
public sealed record PartyStatusMember(
    string? CharacterId,
    string? CharacterName,
    bool IsLeader,
    int Hp,
    int MaxHp,
    int Mana,
    int MaxMana,
    string? State,
    bool Resting,
    bool Online);

/// <summary>One roster line: who a member is (level, race, profession).</summary>
public sealed record PartyMemberEntry(
    string? CharacterId,
    string? CharacterName,
    string? Name,
    int Level,
    string? Race,
    string? Profession);

/// <summary>
/// The party the character is in, fed by the server's party status, roster and invitations.
/// PartyStatusWindowController opens and closes its window on InParty changes and refreshes on
/// StatusMembers and Roster changes.
/// </summary>
public sealed class PartyState : ObservableState
{
    private bool _inParty;
    private string _leaderName = string.Empty;
    private IReadOnlyList<PartyStatusMember> _statusMembers = [];
    private IReadOnlyList<PartyMemberEntry> _roster = [];
    private string? _pendingInvitationId;
    private string? _pendingInviterName;

    public bool InParty { get => _inParty; private set => Set(ref _inParty, value); }
    public string LeaderName { get => _leaderName; private set => Set(ref _leaderName, value); }
    public IReadOnlyList<PartyStatusMember> StatusMembers { get => _statusMembers; private set => Set(ref _statusMembers, value); }
    public IReadOnlyList<PartyMemberEntry> Roster { get => _roster; private set => Set(ref _roster, value); }
    /// <summary>The invitation PartyRespondToInviteAsync answers; null when none is open.</summary>
    public string? PendingInvitationId { get => _pendingInvitationId; private set => Set(ref _pendingInvitationId, value); }
    public string? PendingInviterName { get => _pendingInviterName; private set => Set(ref _pendingInviterName, value); }

    /// <summary>
    /// Leaving a party (InParty false) drops its members and roster, so nothing of the old party
    /// stays on show. Members and roster change before InParty, so a window opened by the InParty
    /// change reads them already filled.
    /// </summary>
    public void ApplyStatus(PartyStatusPayload payload)
    {
        if (!payload.InParty)
        {
            Leave();
            return;
        }

        LeaderName = payload.LeaderName ?? string.Empty;
        StatusMembers = payload.Members ?? [];
        PendingInvitationId = null;
        PendingInviterName = null;
        InParty = true;
    }

    public void ApplyRoster(PartyRosterPayload payload)
    {
        Roster = payload.Members ?? [];
    }

    public void ApplyInvitation(PartyInvitationPayload payload)
    {
        PendingInviterName = payload.InviterName;
        PendingInvitationId = payload.InvitationId;
    }

    /// <summary>Forgets the party and any open invitation, as at the end of a session.</summary>
    public void Clear()
    {
        PendingInvitationId = null;
        PendingInviterName = null;
        Leave();
    }

    private void Leave()
    {
        StatusMembers = [];
        Roster = [];
        LeaderName = string.Empty;
        InParty = false;
    }
}

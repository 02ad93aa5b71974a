/*
 * Sends party commands through GameRequest, all with one payload type whose unused fields stay at
 * their defaults; each method reports only whether its request was sent, and the outcome comes
 * back as party events.
 */
using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>
/// Party requests; the server answers with the party status and roster of everyone concerned, an
/// invitation to the one invited, and party chat lines.
/// </summary>
public sealed class PartyService
{
    private readonly IWebSocketConnection _connection;

    public PartyService(IWebSocketConnection connection)
    {
        _connection = connection;
    }

    /// <summary>
    /// Status and roster requests send an empty party payload; the message type picks the answer.
    /// </summary>
    public Task<Result> RequestStatusAsync(CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "party.status.request", new PartyRequestPayload(), ct);

    public Task<Result> RequestRosterAsync(CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "party.roster.request", new PartyRequestPayload(), ct);

    public Task<Result> InviteAsync(string targetId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "party.invite.request", new PartyRequestPayload(TargetId: targetId), ct);

    /// <summary>
    /// Accepting and declining use the same message; only the flag tells them apart.
    /// </summary>
    public Task<Result> RespondToInviteAsync(string invitationId, bool accept, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "party.invite.respond.request",
            new PartyRequestPayload(InvitationId: invitationId, Accept: accept), ct);

    public Task<Result> LeaveAsync(CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "party.leave.request", new PartyRequestPayload(), ct);

    /// <summary>
    /// Kick and leadership transfer name the member by target id, as an invitation does.
    /// </summary>
    public Task<Result> KickAsync(string targetId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "party.kick.request", new PartyRequestPayload(TargetId: targetId), ct);

    public Task<Result> TransferLeadershipAsync(string targetId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "party.transfer.request", new PartyRequestPayload(TargetId: targetId), ct);

    public Task<Result> DisbandAsync(CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "party.disband.request", new PartyRequestPayload(), ct);

    /// <summary>
    /// Chat text is sent as given, with no length or empty check here.
    /// </summary>
    public Task<Result> SendChatAsync(string text, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "party.chat.request", new PartyRequestPayload(Text: text), ct);
}

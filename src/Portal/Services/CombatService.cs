/*
 * Wraps each combat action in one command envelope through GameRequest, so every method reports
 * only whether its request left; the outcomes come back as events handled by the event loop.
 */
using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>Combat requests; the server answers with combat output, a combat result and the target.</summary>
public sealed class CombatService
{
    private readonly IWebSocketConnection _connection;

    public CombatService(IWebSocketConnection connection)
    {
        _connection = connection;
    }

    /// <summary>
    /// Attack and target select share one payload type and differ only in message type.
    /// </summary>
    public Task<Result> SendAttackAsync(string targetId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "combat.attack.request", new TargetRequestPayload(targetId), ct);

    /// <summary>A null target means the current one.</summary>
    public Task<Result> SendSkillAsync(string skillId, string? targetId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "combat.skill.request", new CombatSkillRequestPayload(skillId, targetId), ct);

    /// <summary>
    /// The command text goes to the server as given, with no check here.
    /// </summary>
    public Task<Result> SendCombatCommandAsync(string command, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "combat.command.request", new CombatCommandRequestPayload(command), ct);

    public Task<Result> SendTargetSelectAsync(string targetId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "combat.target.request", new TargetRequestPayload(targetId), ct);

    /// <summary>
    /// Respawn carries an empty payload; the message type alone says what is wanted.
    /// </summary>
    public Task<Result> SendRespawnAsync(CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "combat.respawn.request", new EmptyRequestPayload(), ct);
}

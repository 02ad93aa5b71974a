using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>Combat requests; the server answers with combat output, a combat result and the target.</summary>
public sealed class CombatService(IWebSocketConnection connection)
{
    public Task<Result> SendAttackAsync(string targetId, CancellationToken ct = default) =>
        GameRequest.SendAsync(connection, "combat.attack.request", new TargetRequestPayload(targetId), ct);

    /// <summary>A null target means the current one.</summary>
    public Task<Result> SendSkillAsync(string skillId, string? targetId, CancellationToken ct = default) =>
        GameRequest.SendAsync(connection, "combat.skill.request", new CombatSkillRequestPayload(skillId, targetId), ct);

    public Task<Result> SendCombatCommandAsync(string command, CancellationToken ct = default) =>
        GameRequest.SendAsync(connection, "combat.command.request", new CombatCommandRequestPayload(command), ct);

    public Task<Result> SendTargetSelectAsync(string targetId, CancellationToken ct = default) =>
        GameRequest.SendAsync(connection, "combat.target.request", new TargetRequestPayload(targetId), ct);

    public Task<Result> SendRespawnAsync(CancellationToken ct = default) =>
        GameRequest.SendAsync(connection, "combat.respawn.request", new EmptyRequestPayload(), ct);
}

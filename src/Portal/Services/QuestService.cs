using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>Quest requests; the server answers with a service result and the quest log.</summary>
public sealed class QuestService(IWebSocketConnection connection)
{
    public Task<Result> RequestSnapshotAsync(CancellationToken ct = default) =>
        GameRequest.SendAsync(connection, "quest.snapshot.request", new EmptyRequestPayload(), ct);

    public Task<Result> SendAcceptAsync(string questId, CancellationToken ct = default) =>
        GameRequest.SendAsync(connection, "quest.accept.request", new QuestRequestPayload(questId), ct);

    public Task<Result> SendAbandonAsync(string questId, CancellationToken ct = default) =>
        GameRequest.SendAsync(connection, "quest.abandon.request", new QuestRequestPayload(questId), ct);

    public Task<Result> SendCompleteAsync(string questId, CancellationToken ct = default) =>
        GameRequest.SendAsync(connection, "quest.complete.request", new QuestRequestPayload(questId), ct);
}

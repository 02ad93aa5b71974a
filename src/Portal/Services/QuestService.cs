/*
 * Sends quest commands through GameRequest; each method reports only whether its request left, and
 * the quest log and result arrive later as events.
 */
using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>Quest requests; the server answers with a service result and the quest log.</summary>
public sealed class QuestService
{
    private readonly IWebSocketConnection _connection;

    public QuestService(IWebSocketConnection connection)
    {
        _connection = connection;
    }

    /// <summary>
    /// The snapshot request carries no payload fields, while accept, abandon and complete below
    /// share one payload holding the quest id and differ only in message type.
    /// </summary>
    public Task<Result> RequestSnapshotAsync(CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "quest.snapshot.request", new EmptyRequestPayload(), ct);

    public Task<Result> SendAcceptAsync(string questId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "quest.accept.request", new QuestRequestPayload(questId), ct);

    public Task<Result> SendAbandonAsync(string questId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "quest.abandon.request", new QuestRequestPayload(questId), ct);

    public Task<Result> SendCompleteAsync(string questId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "quest.complete.request", new QuestRequestPayload(questId), ct);
}

using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>
/// Item requests; the server answers with an item action result and, when something moved, the
/// inventory and the room's items.
/// </summary>
public sealed class ItemService
{
    private readonly IWebSocketConnection _connection;

    public ItemService(IWebSocketConnection connection)
    {
        _connection = connection;
    }

    /// <summary>A quantity of -1 picks up the whole stack.</summary>
    public Task<Result> SendPickupAsync(string itemId, int quantity, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "item.pickup.request", new ItemRequestPayload(itemId, quantity), ct);

    public Task<Result> SendDropAsync(string itemId, int quantity, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "item.drop.request", new ItemRequestPayload(itemId, quantity), ct);

    public Task<Result> SendUseAsync(string itemId, string? targetId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "item.use.request", new ItemRequestPayload(itemId, TargetId: targetId), ct);

    public Task<Result> SendExamineAsync(string itemId, bool isInInventory, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "item.examine.request", new ItemRequestPayload(itemId, IsInInventory: isInInventory), ct);
}

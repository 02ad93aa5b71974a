using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>
/// Shop, bank, door and who requests; the server answers with a service result and the shop, bank,
/// room or who list they changed.
/// </summary>
public sealed class ServiceInteractionService
{
    private readonly IWebSocketConnection _connection;

    public ServiceInteractionService(IWebSocketConnection connection)
    {
        _connection = connection;
    }

    /// <summary>A null shop id asks for the shop in the character's room.</summary>
    public Task<Result> RequestShopAsync(string? shopId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "shop.snapshot.request", new ShopRequestPayload(shopId), ct);

    public Task<Result> BuyAsync(string shopId, string itemId, int quantity, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "shop.buy.request", new ShopRequestPayload(shopId, itemId, quantity), ct);

    public Task<Result> SellAsync(string shopId, string itemId, int quantity, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "shop.sell.request", new ShopRequestPayload(shopId, itemId, quantity), ct);

    public Task<Result> RequestBankAsync(CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "bank.snapshot.request", new EmptyRequestPayload(), ct);

    public Task<Result> DepositAsync(int amount, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "bank.deposit.request", new BankRequestPayload(amount), ct);

    public Task<Result> WithdrawAsync(int amount, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "bank.withdraw.request", new BankRequestPayload(amount), ct);

    /// <summary>Action is "open", "close", "lock" or "unlock".</summary>
    public Task<Result> DoorActionAsync(string direction, string action, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "door.action.request", new DoorActionRequestPayload(direction, action), ct);

    public Task<Result> RequestWhoAsync(CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "who.request", new EmptyRequestPayload(), ct);
}

using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>Equips and unequips; the server answers with the inventory and equipment.</summary>
public sealed class EquipmentService(IWebSocketConnection connection)
{
    public Task<Result> SendEquipAsync(string itemId, CancellationToken ct = default) =>
        GameRequest.SendAsync(connection, "equipment.equip.request", new EquipmentRequestPayload(itemId, null), ct);

    public Task<Result> SendUnequipAsync(string slot, CancellationToken ct = default) =>
        GameRequest.SendAsync(connection, "equipment.unequip.request", new EquipmentRequestPayload(null, slot), ct);
}

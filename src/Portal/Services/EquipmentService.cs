/*
 * Sends equip and unequip commands through GameRequest, each reporting only whether its request
 * was sent.
 */
using Portal.Core.Results;
using Portal.Networking;
using Portal.Protocol;

namespace Portal.Services;

/// <summary>Equips and unequips; the server answers with the inventory and equipment.</summary>
public sealed class EquipmentService
{
    private readonly IWebSocketConnection _connection;

    public EquipmentService(IWebSocketConnection connection)
    {
        _connection = connection;
    }

    /// <summary>
    /// Both requests use one payload type: equip fills only the item id and unequip only the slot,
    /// leaving the other null.
    /// </summary>
    public Task<Result> SendEquipAsync(string itemId, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "equipment.equip.request", new EquipmentRequestPayload(itemId, null), ct);

    public Task<Result> SendUnequipAsync(string slot, CancellationToken ct = default) =>
        GameRequest.SendAsync(_connection, "equipment.unequip.request", new EquipmentRequestPayload(null, slot), ct);
}

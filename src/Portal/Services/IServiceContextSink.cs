using Portal.Protocol;

namespace Portal.Services;

/// <summary>
/// Where GameEventService puts what the shop, bank, quest, door and who requests bring back. The
/// client's ServiceContextSink writes it into the main view model.
/// </summary>
public interface IServiceContextSink
{
    void ApplyShop(ShopSnapshotPayload payload);

    void ApplyBank(BankSnapshotPayload payload);

    void ApplyQuests(QuestSnapshotPayload payload);

    void ApplyWho(WhoListPayload payload);

    void ApplyServiceResult(ServiceResultPayload payload);
}

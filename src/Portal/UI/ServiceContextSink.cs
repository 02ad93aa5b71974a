using Portal.Protocol;
using Portal.Services;

namespace Portal.UI;

/// <summary>
/// Writes what the shop, bank, quest, door and who requests bring back into the main view model.
/// GameEventService calls it through its dispatcher, so on the UI thread.
/// </summary>
public sealed class ServiceContextSink : IServiceContextSink
{
    private readonly MainViewModel _viewModel;

    public ServiceContextSink(MainViewModel viewModel)
    {
        _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
    }

    public void ApplyShop(ShopSnapshotPayload payload) => _viewModel.Shop = payload;

    public void ApplyBank(BankSnapshotPayload payload) => _viewModel.Bank = payload;

    public void ApplyQuests(QuestSnapshotPayload payload) => _viewModel.ReplaceQuests(payload.Quests);

    public void ApplyWho(WhoListPayload payload) => _viewModel.ReplaceWhoList(payload.Players);

    /// <summary>The result's message is shown in the terminal, as an error when the action failed.</summary>
    public void ApplyServiceResult(ServiceResultPayload payload)
    {
        if (!string.IsNullOrWhiteSpace(payload.Message))
        {
            _viewModel.Chat.AppendLocalNotice(payload.Message, isError: !payload.Success);
        }
    }
}

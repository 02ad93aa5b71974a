using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Portal.UI;

/// <summary>
/// Log-in, the connection readouts, the terminal with its command line, and the windows that
/// nothing else opens. The party window opens by itself through its controller.
/// </summary>
public partial class MainWindow : Window
{
    private readonly MainViewModel _viewModel;
    private readonly PortalBootstrap _bootstrap;

    public MainWindow(MainViewModel viewModel, PortalBootstrap bootstrap)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _bootstrap = bootstrap;
        DataContext = viewModel;
        UserNameBox.Text = PortalSettings.Current.Username;
        ApplyTerminalSettings();
    }

    private async void ConnectButton_Click(object sender, RoutedEventArgs e)
    {
        // Connect stays disabled while a session is on, so a second log-in cannot race the running one.
        ConnectButton.IsEnabled = false;
        var result = await _bootstrap.StartAsync(UserNameBox.Text, PasswordBox.Password);
        if (result.IsFailure)
        {
            ConnectButton.IsEnabled = true;
            _bootstrap.UiService.ShowError(this, string.Join("; ", result.Errors.Select(x => x.Message)), "Connect");
            return;
        }

        // The terminal colours are kept per account, and the account is the signed-in user name.
        PortalSettings.Current.Username = UserNameBox.Text.Trim();
        TerminalColorConfiguration.Reload();
        ApplyTerminalSettings();
    }

    private async void DisconnectButton_Click(object sender, RoutedEventArgs e)
    {
        await _bootstrap.StopAsync();
        // StopAsync leaves the readouts of the ended session as they were.
        _viewModel.ConnectionStatus = "Disconnected";
        _viewModel.SessionStatus = string.Empty;
        ConnectButton.IsEnabled = true;
    }

    private async void CommandLine_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
        {
            return;
        }

        e.Handled = true;
        var result = await _bootstrap.SendCommandAsync(CommandLine.Text);
        if (result.IsFailure)
        {
            _viewModel.Chat.AppendLocalNotice(string.Join("; ", result.Errors.Select(x => x.Message)), isError: true);
            return;
        }
        CommandLine.Clear();
    }

    private void SettingsButton_Click(object sender, RoutedEventArgs e)
    {
        if (_bootstrap.UiService.ShowDialog(this, new SettingsWindow()) == true)
        {
            ApplyTerminalSettings();
        }
    }

    private void DiagnosticsButton_Click(object sender, RoutedEventArgs e)
    {
        // The window shows the entries recorded so far, oldest first, then each new one.
        var diagnostics = DiagnosticsService.Instance;
        var window = new DiagnosticsWindow { Owner = this };
        foreach (var entry in diagnostics.Entries.Reverse())
        {
            window.AppendLog(Describe(entry));
        }
        EventHandler<DiagnosticEntry> onAdded = (_, entry) => window.AppendLog(Describe(entry));
        diagnostics.EntryAdded += onAdded;
        window.Closed += (_, _) => diagnostics.EntryAdded -= onAdded;
        window.Show();
    }

    private static string Describe(DiagnosticEntry entry) =>
        $"{entry.Severity} {entry.Category}: {entry.Message}";

    private void UpdatesButton_Click(object sender, RoutedEventArgs e)
    {
        _bootstrap.UiService.ShowDialog(this, new UpdateWindow());
    }

    private void FindButton_Click(object sender, RoutedEventArgs e)
    {
        var search = new TerminalSearchWindow();
        if (_bootstrap.UiService.ShowDialog(this, search) == true && search.SearchText.Length > 0)
        {
            FindNext(search.SearchText);
        }
    }

    /// <summary>
    /// Selects the next match after the selection, within one run of text, ignoring case.
    /// </summary>
    private void FindNext(string text)
    {
        var start = Terminal.Selection.IsEmpty ? Terminal.Document.ContentStart : Terminal.Selection.End;
        for (var position = start; position is not null; position = position.GetNextContextPosition(LogicalDirection.Forward))
        {
            if (position.GetPointerContext(LogicalDirection.Forward) != TextPointerContext.Text)
            {
                continue;
            }

            var index = position.GetTextInRun(LogicalDirection.Forward).IndexOf(text, StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                var found = position.GetPositionAtOffset(index);
                Terminal.Selection.Select(found, found.GetPositionAtOffset(text.Length));
                Terminal.Focus();
                return;
            }
        }
        _bootstrap.UiService.ShowInfo(this, "\"" + text + "\" was not found.", "Find");
    }

    private void TargetButton_Click(object sender, RoutedEventArgs e)
    {
        new TargetStatusWindow(_viewModel.Target) { Owner = this }.Show();
    }

    /// <summary>
    /// The terminal's font and colours, as the settings window's preview shows them, and the
    /// scrollback limit; existing lines are rebuilt in the current colours.
    /// </summary>
    private void ApplyTerminalSettings()
    {
        var settings = PortalSettings.Current;
        Terminal.FontFamily = new FontFamily(settings.TerminalFontFamily);
        Terminal.FontSize = Math.Clamp(settings.TerminalFontSize * settings.TerminalFontScalePercent / 100.0, 6d, 40d);
        Terminal.FontWeight = settings.TerminalBoldText ? FontWeights.Bold : FontWeights.Normal;
        Terminal.Background = TerminalColorConfiguration.Background;
        Terminal.Foreground = TerminalColorConfiguration.Foreground;
        CommandLine.Foreground = TerminalColorConfiguration.CommandInput;
        _viewModel.Chat.ScrollbackLimit = settings.TerminalScrollbackLimit;
        Terminal.RefreshAll();
    }
}

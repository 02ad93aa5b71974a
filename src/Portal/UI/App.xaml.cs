using System.ComponentModel;
using System.Windows;
using Portal.UI.Radio;

namespace Portal.UI;

/// <summary>
/// The client's start: loads the settings and the terminal colours, creates the view model, the
/// connection, the main window, the tray icon, the party window's controller, the radio player and
/// the idle monitor, and resumes a stored session. On exit it disposes them and saves the settings.
/// </summary>
public partial class App : Application
{
    private MainViewModel? _viewModel;
    private PortalBootstrap? _bootstrap;
    private RadioPlayerService? _radio;
    private PortalTrayIcon? _trayIcon;
    private PartyStatusWindowController? _partyWindow;
    private IdleMonitor? _idleMonitor;

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        _ = PortalSettings.Current;
        TerminalColorConfiguration.Reload();

        _viewModel = new MainViewModel();
        _bootstrap = new PortalBootstrap(_viewModel);
        // Once the server's radio catalogue has arrived, the player reads its stations and
        // favourites from the view model's radio state, which PortalBootstrap fills.
        _radio = new RadioPlayerService { Server = _viewModel.Radio };
        var mainWindow = new MainWindow(_viewModel, _bootstrap);
        MainWindow = mainWindow;
        _trayIcon = new PortalTrayIcon(mainWindow);
        _partyWindow = new PartyStatusWindowController(mainWindow, _viewModel.Party);

        // PortalBootstrap tells of a restored session through SessionRestored, and of a connect,
        // a drop and an end only through the connection status it gives the view model.
        var idleMonitor = new IdleMonitor();
        _idleMonitor = idleMonitor;
        _bootstrap.SessionRestored += (_, _) => Dispatcher.InvokeAsync(idleMonitor.OnReconnected);
        _viewModel.PropertyChanged += OnViewModelChanged;

        mainWindow.Show();

        var resumed = await _bootstrap.ResumeWithStoredSessionAsync();
        if (resumed.IsFailure && resumed.Errors[0].Code != "RESUME_NO_STORED_SESSION")
        {
            _viewModel.LastConnectionError = resumed.Errors[0].Message;
        }
    }

    private void OnViewModelChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(MainViewModel.ConnectionStatus) || _idleMonitor is not { } idleMonitor)
        {
            return;
        }

        var state = SessionIdleStatus.For(_viewModel!.ConnectionStatus);
        Dispatcher.InvokeAsync(() =>
        {
            switch (state)
            {
                case IdleState.Active:
                    idleMonitor.OnConnected();
                    break;
                case IdleState.Reconnecting:
                    idleMonitor.OnReconnecting();
                    break;
                case IdleState.Disconnected:
                    idleMonitor.OnDisconnected();
                    break;
            }
        });
    }

    protected override void OnExit(ExitEventArgs e)
    {
        _idleMonitor?.Dispose();
        _partyWindow?.Dispose();
        _trayIcon?.Dispose();
        _radio?.Dispose();
        if (_bootstrap is { } bootstrap)
        {
            // Run off the UI thread, so nothing the shutdown awaits can wait on this thread.
            Task.Run(() => bootstrap.DisposeAsync().AsTask()).Wait();
        }
        PortalSettings.Current.Save();
        base.OnExit(e);
    }
}

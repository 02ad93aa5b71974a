using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Portal.State;

namespace Portal.UI;

/// <summary>
/// Owns the lifecycle of the persistent movable party status window.
/// The controller observes PartyState, opens immediately when membership
/// arrives, dismisses on leave, and supports reopening after a manual close.
/// State remains alive while the window is closed.
/// </summary>
public sealed class PartyStatusWindowController : IDisposable
{
    private readonly Window _owner;
    private readonly PartyState _party;
    private PartyStatusWindow? _window;
    private bool _dismissedForMembership;
    private bool _disposed;
    private bool _hasPosition;
    private double _lastLeft;
    private double _lastTop;

    public PartyStatusWindowController(Window owner, PartyState party)
    {
        _owner = owner ?? throw new ArgumentNullException(nameof(owner));
        _party = party ?? throw new ArgumentNullException(nameof(party));
        _party.PropertyChanged += OnPartyStateChanged;
    }

    public PartyStatusWindow? Window => _window;

    public bool IsOpen => _window is { IsVisible: true };

    private void OnPartyStateChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (_disposed)
        {
            return;
        }

        // PartyState may raise changes off the UI thread; window work must run on the owner's
        // dispatcher.
        if (!_owner.Dispatcher.CheckAccess())
        {
            _owner.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Disposal can happen between queuing and running, so the flag is checked again on
                // the dispatcher.
                if (!_disposed)
                {
                    ApplyPartyChange(e.PropertyName);
                }
            }));
            return;
        }

        ApplyPartyChange(e.PropertyName);
    }

    private void ApplyPartyChange(string? propertyName)
    {
        if (_disposed)
        {
            return;
        }

        if (propertyName == nameof(PartyState.InParty))
        {
            // A join or leave resets any manual dismissal, so a new party always opens the window.
            _dismissedForMembership = false;
            if (_party.InParty)
            {
                Show();
            }
            else
            {
                Close();
            }
            return;
        }

        // Detail updates reopen the window only while the player has not closed it by hand during
        // this membership.
        if (_party.InParty
            && !_dismissedForMembership
            && propertyName is nameof(PartyState.StatusMembers) or nameof(PartyState.Roster))
        {
            Show();
        }
    }

    /// <summary>
    /// Show the window in its last position, falling back to the
    /// owner's center the first time.
    /// </summary>
    public void Show()
    {
        if (_disposed)
        {
            return;
        }

        _dismissedForMembership = false;
        if (_window is not null)
        {
            if (!_window.IsVisible)
            {
                _window.Show();
            }
            return;
        }

        var window = new PartyStatusWindow(_party)
        {
            Owner = _owner,
            ShowInTaskbar = false,
            ShowActivated = false,
            WindowStartupLocation = WindowStartupLocation.Manual,
        };

        PlaceWindow(window);
        window.Closed += OnWindowClosed;
        _window = window;
        window.Show();
    }

    /// <summary>
    /// Close the window without destroying party state.
    /// </summary>
    public void Close()
    {
        PartyStatusWindow? window = _window;
        // _window is cleared first so a later Show builds a new window instead of reusing the one
        // being closed.
        _window = null;
        if (window is null)
        {
            return;
        }

        // Unhooked before closing so a programmatic close does not record a position or mark the
        // window as dismissed.
        window.Closed -= OnWindowClosed;
        try
        {
            window.Close();
        }
        catch
        {
            // Ignore shutdown races.
        }
    }

    private void OnWindowClosed(object? sender, EventArgs e)
    {
        if (sender is not PartyStatusWindow window)
        {
            return;
        }

        window.Closed -= OnWindowClosed;

        // A stale window from an earlier show must not overwrite the current window's state.
        if (!ReferenceEquals(window, _window))
        {
            return;
        }

        _lastLeft = window.Left;
        _lastTop = window.Top;
        // Left and Top may be NaN before layout; only real coordinates are kept as the last
        // position.
        if (!double.IsNaN(_lastLeft) && !double.IsNaN(_lastTop))
        {
            _hasPosition = true;
        }

        _window = null;
        // A manual close while still in a party suppresses automatic reopening until membership
        // changes.
        _dismissedForMembership = _party.InParty;
    }

    private void PlaceWindow(Window window)
    {
        Rect workArea = SystemParameters.WorkArea;

        double left;
        double top;

        if (_hasPosition)
        {
            left = _lastLeft;
            top = _lastTop;
        }
        else if (_owner.IsVisible && _owner.WindowState != WindowState.Minimized)
        {
            // Center roughly over the owner so the window appears in a
            // predictable spot when opened.
            left = _owner.Left + ((_owner.ActualWidth - window.Width) / 2d);
            top = _owner.Top + ((_owner.ActualHeight - window.Height) / 2d);
        }
        else
        {
            // Owner unavailable (or minimized): seed near the work area
            // center so the window appears on-screen instead of defaulting
            // to a (0,0) origin.
            left = workArea.Left + ((workArea.Width - window.Width) / 2d);
            top = workArea.Top + ((workArea.Height - window.Height) / 2d);
        }

        // Max keeps the upper bound at least the lower one, so Clamp does not throw when the
        // window is wider or taller than the work area.
        double maxLeft = Math.Max(workArea.Left, workArea.Right - window.Width);
        double maxTop = Math.Max(workArea.Top, workArea.Bottom - window.Height);
        window.Left = Math.Clamp(left, workArea.Left, maxLeft);
        window.Top = Math.Clamp(top, workArea.Top, maxTop);
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        // Unsubscribing stops the party state from calling back into a disposed controller.
        _party.PropertyChanged -= OnPartyStateChanged;
        Close();
    }
}

/*
 * Puts an icon with a tooltip and a right-click menu in the Windows notification area and drives
 * the main WPF window from it. Open and a double-click bring the window back to the front,
 * Minimize minimizes it, and Exit closes it. Each action re-posts itself to the window's
 * dispatcher when raised on another thread, and it does nothing once Dispose has run. Dispose is
 * what removes the icon from the notification area.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

namespace Portal.UI;

/// <summary>
/// Notification-area icon that lets users return to the main Portal window once
/// it has been minimized, minimize it, or close it.
/// </summary>
internal sealed class PortalTrayIcon : IDisposable
{
    private const string IconResourcePath = "Assets/Icons/portal.ico";
    private const string ToolTipText = "THE PORTAL";
    // Defined in WinUser.h; using ShowWindow(<hwnd>, SW_RESTORE) restores a
    // minimized window back to its previous size.
    private const int SwRestore = 9;

    private readonly Window _mainWindow;
    private readonly Icon? _icon;
    private readonly NotifyIcon _notifyIcon;
    /// <summary>
    /// Set first in Dispose and checked by every action method, so callbacks already queued on the
    /// dispatcher become no-ops afterwards.
    /// </summary>
    private bool _disposed;

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    public PortalTrayIcon(Window mainWindow)
    {
        _mainWindow = mainWindow ?? throw new ArgumentNullException(nameof(mainWindow));
        // LoadIcon may return null; the NotifyIcon is then given no icon.
        _icon = LoadIcon();

        var menu = new ContextMenuStrip
        {
            ShowImageMargin = false,
            ShowCheckMargin = false
        };

        var openItem = new ToolStripMenuItem("Open THE PORTAL");
        openItem.Click += (_, _) => ShowMainWindow();
        var minimizeItem = new ToolStripMenuItem("Minimize");
        minimizeItem.Click += (_, _) => MinimizeMainWindow();
        var exitItem = new ToolStripMenuItem("Exit");
        exitItem.Click += (_, _) => ExitApplication();

        menu.Items.Add(openItem);
        menu.Items.Add(minimizeItem);
        menu.Items.Add(new ToolStripSeparator());
        menu.Items.Add(exitItem);

        _notifyIcon = new NotifyIcon
        {
            Text = ToolTipText,
            Icon = _icon,
            ContextMenuStrip = menu,
            Visible = true
        };
        _notifyIcon.DoubleClick += (_, _) => ShowMainWindow();
    }

    /// <summary>
    /// Tries the packaged .ico at the system small-icon size first, then the icon associated with
    /// the running executable, and returns null when both fail, so icon problems never reach the
    /// constructor as exceptions.
    /// </summary>
    private static Icon? LoadIcon()
    {
        try
        {
            var resourceInfo = System.Windows.Application.GetResourceStream(
                new Uri(IconResourcePath, UriKind.Relative));
            if (resourceInfo?.Stream is { } stream)
            {
                using (stream)
                {
                    return new Icon(stream, SystemInformation.SmallIconSize);
                }
            }
        }
        catch
        {
            // Fall through to the executable icon lookup.
        }

        try
        {
            var processPath = Environment.ProcessPath;
            return string.IsNullOrEmpty(processPath)
                ? null
                : Icon.ExtractAssociatedIcon(processPath);
        }
        catch
        {
            return null;
        }
    }

    private void ShowMainWindow()
    {
        if (_disposed)
        {
            return;
        }

        // When called from a thread other than the window's, the method posts itself back at Send
        // priority and returns; the posted call then passes this check.
        if (!_mainWindow.Dispatcher.CheckAccess())
        {
            _mainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)ShowMainWindow);
            return;
        }

        // Normal is set before Show; the Win32 SW_RESTORE call follows only if the window still
        // reports Minimized afterwards.
        if (_mainWindow.WindowState == System.Windows.WindowState.Minimized)
        {
            _mainWindow.WindowState = System.Windows.WindowState.Normal;
        }

        _mainWindow.Show();
        var hwnd = new WindowInteropHelper(_mainWindow).Handle;
        if (hwnd != IntPtr.Zero)
        {
            if (_mainWindow.WindowState == System.Windows.WindowState.Minimized)
            {
                ShowWindow(hwnd, SwRestore);
            }
            SetForegroundWindow(hwnd);
        }
        _mainWindow.Activate();
    }

    private void MinimizeMainWindow()
    {
        if (_disposed)
        {
            return;
        }

        if (!_mainWindow.Dispatcher.CheckAccess())
        {
            _mainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)MinimizeMainWindow);
            return;
        }

        if (_mainWindow.WindowState != System.Windows.WindowState.Minimized)
        {
            _mainWindow.WindowState = System.Windows.WindowState.Minimized;
        }
    }

    private void ExitApplication()
    {
        if (_disposed)
        {
            return;
        }

        if (!_mainWindow.Dispatcher.CheckAccess())
        {
            _mainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)ExitApplication);
            return;
        }

        // The close is queued at Background priority instead of running inline, so it executes
        // after the menu's click handling and any higher-priority dispatcher work have finished.
        _mainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
        {
            _mainWindow.Close();
        }));
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        // Marked before cleanup so a repeat call, or an action queued earlier, returns at once.
        _disposed = true;

        try
        {
            // Hidden first so the icon leaves the notification area; each step has its own try so
            // one failure does not skip the rest.
            _notifyIcon.Visible = false;
        }
        catch
        {
        }

        try { _notifyIcon.ContextMenuStrip?.Dispose(); } catch { }
        try { _notifyIcon.Dispose(); } catch { }
        try { _icon?.Dispose(); } catch { }
    }
}

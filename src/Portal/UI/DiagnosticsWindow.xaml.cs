/*
 * Shows a timestamped text log that callers append to, with buttons to clear the text or close the
 * window.
 */
using System.Windows;

namespace Portal.UI;

public partial class DiagnosticsWindow : Window
{
    public DiagnosticsWindow()
    {
        InitializeComponent();
        AppendLog("Diagnostics started at " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
    }

    public void AppendLog(string message)
    {
        // Invoke marshals the append onto the UI thread and waits for it, so any thread may call
        // AppendLog.
        Dispatcher.Invoke(() =>
        {
            DiagnosticLog.AppendText("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + message + "\n");
            DiagnosticLog.ScrollToEnd();
        });
    }

    private void ClearButton_Click(object sender, RoutedEventArgs e)
    {
        DiagnosticLog.Clear();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}

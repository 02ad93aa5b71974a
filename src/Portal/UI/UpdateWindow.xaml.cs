/*
 * Shows the running assembly's version and a simple update panel, where the check button only sets
 * fixed status text and makes no network call.
 */
using System.Reflection;
using System.Windows;

namespace Portal.UI;

public partial class UpdateWindow : Window
{
    public UpdateWindow()
    {
        InitializeComponent();
        // Falls back to "Unknown" when the assembly has no version.
        var currentVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "Unknown";
        CurrentVersion.Text = $"Current Version: {currentVersion}";
        UpdateStatus.Text = "No updates checked yet.";
        UpdateDetails.Text = "Click 'Check for Updates' to check for new versions.";
    }

    private void CheckButton_Click(object sender, RoutedEventArgs e)
    {
        UpdateStatus.Text = "Checking for updates...";
        // Both status messages are set in one handler, so only the second one is ever displayed.
        UpdateDetails.Text = "Update checking requires a network connection to the update server. This feature is not yet connected to a live update endpoint.";
        UpdateStatus.Text = "No updates available (offline mode).";
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}

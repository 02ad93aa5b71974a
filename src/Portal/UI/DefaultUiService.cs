/*
 * Backs each IUiService dialog with a WPF MessageBox that has only an OK button and the icon that
 * matches its level.
 */
using System.Windows;

namespace Portal.UI;

/// <summary>
/// Shows the dialogs of <see cref="IUiService"/> with WPF message boxes.
/// </summary>
public sealed class DefaultUiService : IUiService
{
    public void ShowInfo(Window owner, string message, string title) =>
        MessageBox.Show(owner, message, title, MessageBoxButton.OK, MessageBoxImage.Information);

    public void ShowWarning(Window owner, string message, string title) =>
        MessageBox.Show(owner, message, title, MessageBoxButton.OK, MessageBoxImage.Warning);

    public void ShowError(Window owner, string message, string title) =>
        MessageBox.Show(owner, message, title, MessageBoxButton.OK, MessageBoxImage.Error);

    /// <summary>
    /// Setting Owner before ShowDialog ties the dialog to that window; ShowDialog then blocks until
    /// it closes and returns its DialogResult.
    /// </summary>
    public bool? ShowDialog(Window owner, Window dialog)
    {
        dialog.Owner = owner;
        return dialog.ShowDialog();
    }
}

/*
 * Declares a contract for message boxes tied to an owner window, and for showing dialogs that
 * return a nullable result.
 */
using System.Windows;

namespace Portal.UI;

public interface IUiService
{
    void ShowInfo(Window owner, string message, string title);
    void ShowWarning(Window owner, string message, string title);
    void ShowError(Window owner, string message, string title);
    bool? ShowDialog(Window owner, Window dialog);
}

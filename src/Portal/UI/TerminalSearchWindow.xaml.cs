using System.Windows;

namespace Portal.UI;

public partial class TerminalSearchWindow : Window
{
    /// <summary>
    /// Read after the window closes; both buttons close it, so the caller cannot tell Find Next
    /// from Close by this value.
    /// </summary>
    public string SearchText => SearchBox.Text;

    public TerminalSearchWindow()
    {
        InitializeComponent();
        // Focus is requested before the window is shown so typing goes straight into the box.
        SearchBox.Focus();
    }

    private void FindNextButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}

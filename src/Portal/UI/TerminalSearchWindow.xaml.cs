using System.Windows;

namespace Portal.UI;

public partial class TerminalSearchWindow : Window
{
    /// <summary>
    /// Read after the window closes; ShowDialog returns true only for Find Next.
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
        DialogResult = true;
        Close();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}

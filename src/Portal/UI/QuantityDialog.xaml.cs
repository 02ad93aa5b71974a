/*
 * Modal prompt for a positive whole number, prefilled with defaultValue; the caller reads Quantity
 * after ShowDialog returns true.
 */
using System.Windows;

namespace Portal.UI;

public partial class QuantityDialog : Window
{
    public int Quantity { get; private set; }

    public QuantityDialog(string prompt, int defaultValue = 1)
    {
        InitializeComponent();
        Prompt.Text = prompt;
        QuantityBox.Text = defaultValue.ToString();
    }

    private void Ok_Click(object sender, RoutedEventArgs e)
    {
        // Trimmed text such as " 3 " parses to 3; zero, negatives and non-numbers keep the dialog
        // open and leave Quantity at 0.
        if (int.TryParse(QuantityBox.Text?.Trim(), out var quantity) && quantity > 0)
        {
            Quantity = quantity;
            DialogResult = true;
            Close();
            return;
        }

        MessageBox.Show(this, "Enter a positive whole number.", "Quantity",
            MessageBoxButton.OK, MessageBoxImage.Warning);
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}

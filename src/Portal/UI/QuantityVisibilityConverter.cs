using System.Globalization;
using System;
using System.Windows;
using System.Windows.Data;

namespace Portal.UI;

/// <summary>
/// Shows the element when the bound integer is greater than 1; otherwise collapses.
/// </summary>
public sealed class QuantityVisibilityConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is int quantity)
        {
            // A quantity of 1 is hidden as well, so only stacks show a count. Any non-int value,
            // including null, collapses the element.
            return quantity > 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        return Visibility.Collapsed;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}

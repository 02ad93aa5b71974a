/*
 * Picks a green brush for a bound true value and a grey one for anything else, including null or
 * non-bool input; conversion is one-way only.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Portal.UI;

public sealed class FriendOnlineBrushConverter : IValueConverter
{
    /// <summary>
    /// Brushes are created once and shared by every conversion rather than rebuilt per call.
    /// </summary>
    private static readonly SolidColorBrush OnlineBrush = new((Color)ColorConverter.ConvertFromString("#5AD65A"));
    private static readonly SolidColorBrush OfflineBrush = new((Color)ColorConverter.ConvertFromString("#707070"));

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool isOnline && isOnline ? OnlineBrush : OfflineBrush;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

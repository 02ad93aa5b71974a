using System;
using System.Globalization;
using System.Windows.Data;

namespace Portal.UI;

/// <summary>
/// Maps a numeric ratio to a pixel width for the bar fills.
/// ConverterParameter is the maximum width in pixels to render at 100%.
/// </summary>
public sealed class RatioBarWidthConverter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        var ratio = System.Convert.ToDouble(value);
        var maxWidth = parameter is string s && double.TryParse(s, out var w) ? w : 100d;
        // Negative ratios clamp to 0 but ratios above 1 are not capped. For example, 0.35 with
        // parameter "200" gives 70 px, and a missing or unparsable parameter means 100.
        return Math.Max(0d, ratio * maxWidth);
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) => throw new NotSupportedException();
}

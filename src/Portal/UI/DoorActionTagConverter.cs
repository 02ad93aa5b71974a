/*
 * One-way binding converter that joins the bound category and the converter parameter into a
 * single tag, such as "x" and "open" giving "x|open".
 */
using System.Globalization;
using System.Windows.Data;

namespace Portal.UI;

/// <summary>
/// Combines a door's category with an action name into a pipe-delimited
/// tag string.
/// </summary>
public sealed class DoorActionTagConverter : IValueConverter
{
    public const char Separator = '|';

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A non-string or blank value or parameter yields an empty string rather than a partial
        // tag.
        if (value is not string category || parameter is not string action
            || string.IsNullOrWhiteSpace(category) || string.IsNullOrWhiteSpace(action))
        {
            return string.Empty;
        }

        return string.Concat(category, Separator, action);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Portal.Protocol;

namespace Portal.UI;

/// <summary>
/// Accepts a <see cref="IReadOnlyDictionary{String, RoomExitRecord}"/> exits
/// dictionary as value and a stored-name string as parameter. Returns
/// <c>true</c> when the dictionary contains the (lowercased) stored name.
/// </summary>
public sealed class ExitToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not IReadOnlyDictionary<string, RoomExitRecord> exits)
        {
            return false;
        }

        if (parameter is not string storedName)
        {
            return false;
        }

        // Exit keys are expected lowercase; a mixed-case parameter like "North" is matched as
        // "north".
        return exits.ContainsKey(storedName.ToLowerInvariant());
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

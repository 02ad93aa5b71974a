/*
 * Converts between an enum value and its index in Enum.GetValues order, letting an enum bind to an
 * integer position.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Portal.UI;

public class EnumIndexConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Enum e)
        {
            var values = Enum.GetValues(e.GetType());
            for (int i = 0; i < values.Length; i++)
            {
                // Unmatched or non-enum input falls through to index 0.
                if (values.GetValue(i)!.Equals(e)) return i;
            }
        }
        return 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is int i && targetType.IsEnum)
        {
            var values = Enum.GetValues(targetType);
            if (i >= 0 && i < values.Length)
            {
                return values.GetValue(i)!;
            }
        }
        // An out-of-range index such as -1 falls back to the first enum value; a non-enum target
        // type leaves the source unchanged.
        return targetType.IsEnum ? Enum.GetValues(targetType).GetValue(0)! : Binding.DoNothing;
    }
}

/*
 * Looks up a string key in the application resources and returns the Brush stored there. It
 * returns DependencyProperty.UnsetValue for a blank key, a missing or non-brush resource, no
 * current application, or a failing lookup. The binding then treats the value as unset. Conversion
 * runs one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Portal.UI;

public sealed class PlaceholderBrushConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        string? key = value as string;
        if (string.IsNullOrWhiteSpace(key))
        {
            return DependencyProperty.UnsetValue;
        }

        try
        {
            if (Application.Current is not null && Application.Current.Resources.Contains(key))
            {
                if (Application.Current.Resources[key] is Brush brush)
                {
                    return brush;
                }
            }
        }
        catch
        {
            // Ignore missing resources.
        }

        return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

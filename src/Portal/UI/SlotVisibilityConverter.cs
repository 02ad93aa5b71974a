using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Portal.Protocol;

namespace Portal.UI;

/// <summary>
/// Converts an ObservableCollection&lt;EquippedItemRecord&gt; and a slot name parameter
/// to a Visibility value: visible only when an item is equipped in that slot.
/// </summary>
public sealed class SlotVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        // The slot name comes from the ConverterParameter, and the bound value is the equipped
        // collection.
        var slot = parameter as string;
        if (string.IsNullOrEmpty(slot))
            return System.Windows.Visibility.Collapsed;

        // Only an ObservableCollection of EquippedItemRecord is recognised. Any other collection
        // type collapses the slot.
        if (value is ObservableCollection<EquippedItemRecord> equipped)
        {
            foreach (var e in equipped)
            {
                // Slot names are compared with case sensitivity here, unlike the silhouette lookup
                // in SlotBackgroundConverter.
                if (e.Slot == slot)
                    return System.Windows.Visibility.Visible;
            }
        }

        return System.Windows.Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

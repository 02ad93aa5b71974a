/*
 * Maps a terminal line category to the brush used to paint that line, for use in WPF bindings.
 * Each category has one shared static brush, created once when the type is first used, so every
 * conversion hands out the same instances instead of allocating new ones. Conversion runs one way
 * only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Portal.UI
{
    /// <summary>
    /// Converts a MainViewModel.TerminalLineType to a Brush.
    /// </summary>
    public sealed class TerminalLineTypeToColorConverter : IValueConverter
    {
        /// <summary>
        /// The same SystemBrush is also the fallback for values that are not a line type and for
        /// enum values not listed in the switch.
        /// </summary>
        private static readonly SolidColorBrush SystemBrush = new(Color.FromRgb(0x90, 0x90, 0x90));
        private static readonly SolidColorBrush RoomDescriptionBrush = new(Color.FromRgb(0xB0, 0xB0, 0xB0));
        private static readonly SolidColorBrush MovementBrush = new(Color.FromRgb(0x5A, 0x8F, 0x4A));
        private static readonly SolidColorBrush ChatBrush = new(Color.FromRgb(0x44, 0x88, 0xCC));
        private static readonly SolidColorBrush CombatBrush = new(Color.FromRgb(0xCC, 0x44, 0x44));
        private static readonly SolidColorBrush CommandBrush = new(Color.FromRgb(0xCC, 0xAA, 0x44));
        private static readonly SolidColorBrush CommandEchoBrush = new(Color.FromRgb(0x88, 0x88, 0x88));
        private static readonly SolidColorBrush ErrorBrush = new(Color.FromRgb(0xCC, 0x44, 0x44));
        private static readonly SolidColorBrush NotificationBrush = new(Color.FromRgb(0xC4, 0xA9, 0x6A));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or otherwise mistyped binding value gets the neutral system colour instead of
            // failing the binding.
            if (value is not MainViewModel.TerminalLineType lineType)
                return SystemBrush;

            // The discard arm covers numeric enum values with no named member, so the method
            // always returns a brush.
            return lineType switch
            {
                MainViewModel.TerminalLineType.System => SystemBrush,
                MainViewModel.TerminalLineType.RoomDescription => RoomDescriptionBrush,
                MainViewModel.TerminalLineType.Movement => MovementBrush,
                MainViewModel.TerminalLineType.Chat => ChatBrush,
                MainViewModel.TerminalLineType.Combat => CombatBrush,
                MainViewModel.TerminalLineType.Command => CommandBrush,
                MainViewModel.TerminalLineType.CommandEcho => CommandEchoBrush,
                MainViewModel.TerminalLineType.Error => ErrorBrush,
                MainViewModel.TerminalLineType.Notification => NotificationBrush,
                _ => SystemBrush,
            };
        }

        /// <summary>
        /// Colours cannot be turned back into line types, so two-way bindings on this converter
        /// throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

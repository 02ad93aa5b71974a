using System.Windows.Media;

namespace Portal.UI
{
    /// <summary>
    /// Color palette for the terminal renderer, resolved through TerminalColorConfiguration.
    /// </summary>
    public static class TerminalPalette
    {
        /// <summary>Resolves a logical terminal color to its configured brush.</summary>
        public static Brush For(TerminalColor color) => TerminalColorConfiguration.SegmentBrush(color);
    }
}

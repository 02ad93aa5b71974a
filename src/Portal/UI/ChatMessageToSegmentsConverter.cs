using System.Globalization;
using System.Windows.Data;
using Portal.State;

namespace Portal.UI;

/// <summary>
/// Turns a <see cref="ChatMessage"/> into the <see cref="TerminalSegment"/>s TerminalView shows: the
/// timestamp when the settings ask for it, then the text with its colour codes parsed by
/// <see cref="TerminalColors"/>. A command echo is drawn in the prompt colour; uncoloured text takes
/// the line's colour from <see cref="TerminalColorConfiguration.LineBrush"/>.
/// </summary>
public sealed class ChatMessageToSegmentsConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var segments = new List<TerminalSegment>();
        if (value is not ChatMessage message)
        {
            return segments;
        }

        var settings = PortalSettings.Current;
        if (settings.ShowTimestamps)
        {
            string stamp;
            try { stamp = message.Timestamp.ToString(settings.TimestampFormat, culture); }
            catch (FormatException) { stamp = message.Timestamp.ToString("HH:mm:ss", culture); }
            segments.Add(new TerminalSegment { Text = "[" + stamp + "] ", Color = TerminalColor.Timestamp });
        }

        if (message.IsCommandEcho)
        {
            segments.Add(new TerminalSegment { Text = message.Text, Color = TerminalColor.PromptInput });
            return segments;
        }

        var lineBrush = TerminalColorConfiguration.LineBrush(message.Channel, message.IsError);
        foreach (var segment in TerminalColors.Parse(message.Text))
        {
            segments.Add(segment.Color == TerminalColor.Default && segment.BrushOverride is null
                ? new TerminalSegment
                {
                    Text = segment.Text,
                    BrushOverride = lineBrush,
                    Background = segment.Background,
                    Bold = segment.Bold,
                    Italic = segment.Italic,
                    Underline = segment.Underline,
                    Strikethrough = segment.Strikethrough,
                }
                : segment);
        }

        return segments;
    }

    /// <summary>One-way only.</summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

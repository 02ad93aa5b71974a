/*
 * Turns a bound sequence of terminal segments into styled Run inlines of a TextBlock. Setting the
 * Segments dependency property triggers OnSegmentsChanged, which calls Rebuild. Rebuild discards
 * all existing inlines and creates one Run per segment, applying colour, background, weight, style
 * and text decorations. A null sequence leaves the block empty.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Portal.UI;

/// <summary>
/// Renders a sequence of <see cref="TerminalSegment"/> as a sequence of
/// <see cref="Run"/> inlines inside the base <see cref="TextBlock"/>.  The
/// host <see cref="TextBlock.Inlines"/> collection is cleared on every change
/// of <see cref="Segments"/>.
///
/// Underline / strikethrough are encoded via Run.TextDecorations.
/// </summary>
public sealed class SegmentedTextBlock : TextBlock
{
    public static readonly DependencyProperty SegmentsProperty =
        DependencyProperty.Register(
            nameof(Segments),
            typeof(IEnumerable<TerminalSegment>),
            typeof(SegmentedTextBlock),
            new PropertyMetadata(null, OnSegmentsChanged));

    public IEnumerable<TerminalSegment>? Segments
    {
        get => (IEnumerable<TerminalSegment>?)GetValue(SegmentsProperty);
        set => SetValue(SegmentsProperty, value);
    }

    /// <summary>
    /// This fires only when the property value itself changes; items added to an already-bound
    /// collection do not cause a rebuild, since the collection is not observed.
    /// </summary>
    private static void OnSegmentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((SegmentedTextBlock)d).Rebuild();
    }

    private void Rebuild()
    {
        Inlines.Clear();
        if (Segments is null)
        {
            return;
        }

        foreach (var seg in Segments)
        {
            var run = new Run(seg.Text);
            // An explicit BrushOverride wins over the palette lookup for seg.Color; if both give
            // null, the Run keeps the inherited Foreground.
            var brush = seg.BrushOverride ?? TerminalPalette.For(seg.Color);
            if (brush is not null)
            {
                run.Foreground = brush;
            }
            if (seg.Background is not null)
            {
                run.Background = seg.Background;
            }
            if (seg.Bold)
            {
                run.FontWeight = FontWeights.Bold;
            }
            if (seg.Italic)
            {
                run.FontStyle = FontStyles.Italic;
            }

            if (seg.Underline || seg.Strikethrough)
            {
                // Decorations need their own pen; without a foreground brush, Gainsboro is used so
                // the lines still draw.
                var decorationBrush = brush ?? System.Windows.Media.Brushes.Gainsboro;
                var pen = new System.Windows.Media.Pen(decorationBrush, 1.0);
                pen.Freeze();
                var decorations = new TextDecorationCollection();
                if (seg.Underline)
                {
                    decorations.Add(new TextDecoration
                    {
                        Location = TextDecorationLocation.Underline,
                        Pen = pen,
                    });
                }
                if (seg.Strikethrough)
                {
                    decorations.Add(new TextDecoration
                    {
                        Location = TextDecorationLocation.Strikethrough,
                        Pen = pen,
                    });
                }
                // Freezing the pen and the collection makes them read-only, letting WPF share them
                // without change tracking.
                decorations.Freeze();
                run.TextDecorations = decorations;
            }

            Inlines.Add(run);
        }
    }
}

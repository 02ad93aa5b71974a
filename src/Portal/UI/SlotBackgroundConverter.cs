/*
 * Turns an equipment slot name into the background brush for that slot. Known names, matched
 * without regard to case, get a faint outlined silhouette. Empty, non-string or unknown values get
 * a flat dark brush. The geometries are parsed once into a static table shared by every instance.
 * Each match builds a new DrawingBrush.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;

namespace Portal.UI;

/// <summary>
/// Converts an item slot name to a brush for the slot background silhouette.
/// Slot geometries are parsed once and shared.
/// </summary>
public sealed class SlotBackgroundConverter : IValueConverter
{
    /// <summary>
    /// One shared brush for both the empty-input case and the no-match case.
    /// </summary>
    private static readonly SolidColorBrush DefaultBg = new(Color.FromRgb(0x17, 0x20, 0x31));

    /// <summary>
    /// Because the comparer ignores case, "Main_Hand" finds the "main_hand" shape. Hands, wrists
    /// and feet each have two closed figures, one per side.
    /// </summary>
    private static readonly Dictionary<string, Geometry> SlotGeometries = new(StringComparer.OrdinalIgnoreCase)
    {
        ["head"]        = Geometry.Parse("M8,2 L16,2 L18,8 L14,12 L10,12 L6,8 Z"),
        ["neck"]        = Geometry.Parse("M10,0 L14,0 L14,4 L10,4 Z"),
        ["back"]        = Geometry.Parse("M4,2 L14,0 L14,10 L4,12 Z"),
        ["chest"]       = Geometry.Parse("M6,0 L14,0 L18,10 L18,16 L6,16 L2,10 Z"),
        ["waist"]       = Geometry.Parse("M2,0 L18,0 L18,4 L2,4 Z"),
        ["main_hand"]   = Geometry.Parse("M2,0 L6,0 L6,18 L2,18 Z"),
        ["off_hand"]    = Geometry.Parse("M14,0 L18,0 L18,18 L14,18 Z"),
        ["hands"]       = Geometry.Parse("M0,0 L8,0 L8,8 L0,8 Z M12,0 L20,0 L20,8 L12,8 Z"),
        ["wrists"]      = Geometry.Parse("M0,0 L8,0 L6,6 L2,6 Z M12,0 L20,0 L18,6 L14,6 Z"),
        ["left_finger"] = Geometry.Parse("M0,0 L6,0 L6,4 L0,4 Z"),
        ["right_finger"] = Geometry.Parse("M14,0 L20,0 L20,4 L14,4 Z"),
        ["left_ear"]    = Geometry.Parse("M0,2 L4,0 L4,6 L0,8 Z"),
        ["right_ear"]   = Geometry.Parse("M16,0 L20,2 L20,8 L16,6 Z"),
        ["legs"]        = Geometry.Parse("M6,0 L14,0 L16,10 L14,18 L10,18 L10,12 L6,12 L4,18 L2,18 Z"),
        ["feet"]        = Geometry.Parse("M2,0 L8,0 L10,6 L8,10 L2,10 Z M12,0 L18,0 L18,10 L12,10 L10,6 Z"),
    };

    public object Convert(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        // Any value that is not a string becomes empty and falls to the default brush.
        var itemSlot = value as string ?? string.Empty;

        if (string.IsNullOrEmpty(itemSlot))
            return DefaultBg;

        if (SlotGeometries.TryGetValue(itemSlot, out var geometry))
        {
            // The fill alpha is 0x18 and the outline alpha is 0x30, so both stay mostly
            // transparent.
            var drawing = new GeometryDrawing
            {
                Geometry = geometry,
                Brush = new SolidColorBrush(Color.FromArgb(0x18, 0x4A, 0x90, 0xE2)),
                Pen = new Pen(new SolidColorBrush(Color.FromArgb(0x30, 0x4A, 0x90, 0xE2)), 0.5)
            };
            var group = new DrawingGroup();
            group.Children.Add(drawing);
            // Opacity multiplies the colour alphas. For example, the fill's 0x18 (about 9.4%)
            // times 0.3 gives about 2.8%. Uniform stretch keeps the shape's proportions within the
            // slot.
            var drawingBrush = new DrawingBrush(group)
            {
                Stretch = Stretch.Uniform,
                AlignmentX = AlignmentX.Center,
                AlignmentY = AlignmentY.Center,
                Opacity = 0.3
            };
            return drawingBrush;
        }

        return DefaultBg;
    }

    /// <summary>
    /// The conversion is one-way. Binding back to the source throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

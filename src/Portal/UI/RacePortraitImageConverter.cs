/*
 * Turns a portrait path from a binding into a frozen bitmap and keeps every decoded image in a
 * static dictionary that all converter instances share, keyed by the exact path string. Blank
 * paths and images that fail to load give DependencyProperty.UnsetValue and are not cached, so
 * they are tried again on the next binding update.
 */
using System.Globalization;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Portal.UI;

/// <summary>
/// Converts a race portrait asset path to a <see cref="BitmapImage"/>, caching
/// decoded portraits so opening character creation does not reload the art.
/// </summary>
public sealed class RacePortraitImageConverter : IValueConverter
{
    private const string PackPrefix = "pack://application:,,,";
    private static readonly Dictionary<string, BitmapImage> Cache = new(StringComparer.Ordinal);

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not string path || string.IsNullOrWhiteSpace(path))
        {
            return DependencyProperty.UnsetValue;
        }

        lock (Cache)
        {
            if (Cache.TryGetValue(path, out var cached))
            {
                return cached;
            }
        }

        // Loading happens outside the lock; if two calls miss together, both decode and the later
        // one's image is kept.
        var image = LoadPortrait(path);
        if (image is null)
        {
            return DependencyProperty.UnsetValue;
        }

        lock (Cache)
        {
            Cache[path] = image;
        }

        return image;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();

    private static BitmapImage? LoadPortrait(string path)
    {
        try
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(
                path.StartsWith("pack:", StringComparison.OrdinalIgnoreCase)
                    ? path
                    : PackPrefix + path,
                UriKind.Absolute);
            // OnLoad decodes the whole image during EndInit, and Freeze makes it read-only and
            // usable from any thread.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return image;
        }
        catch (Exception)
        {
            return null;
        }
    }
}

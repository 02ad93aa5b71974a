/*
 * Maps settings category names to image files under the app's Assets/Images/Settings folder and
 * loads them as frozen bitmaps. The converter takes its key from ConverterParameter, or from the
 * bound value when no string parameter is given, asks Resolve for an existing file path and passes
 * that path to Load. Load caches every result per path, including null for missing or unreadable
 * files, behind a lock so callers on several threads share one dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Portal.UI;

public static class SettingsArtwork
{
    public const string RootFolder = "Assets/Images/Settings";

    private static readonly Dictionary<string, string> FileByCategory =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["header"] = "settings-header.png",
            ["general"] = "settings-general.png",
            ["account"] = "settings-account.png",
            ["server"] = "settings-server.png",
            ["terminal"] = "settings-terminal.png",
            ["chat"] = "settings-chat.png",
            ["sound"] = "settings-sound.png",
            ["notifications"] = "settings-notifications.png",
            ["accessibility"] = "settings-accessibility.png",
            ["preview"] = "settings-color-preview.png",
        };

    private static readonly object Gate = new();

    private static readonly Dictionary<string, BitmapImage?>
        Cache = new(StringComparer.OrdinalIgnoreCase);

    public static string RootPath =>
        Path.Combine(AppContext.BaseDirectory, "Assets", "Images", "Settings");

    public static string? Resolve(string? category)
    {
        if (string.IsNullOrWhiteSpace(category))
        {
            return null;
        }

        // Keys match case-insensitively after trimming, so " Server " resolves to
        // settings-server.png; an unknown key gives null.
        if (!FileByCategory.TryGetValue(category.Trim(), out var file))
        {
            return null;
        }

        var path = Path.Combine(RootPath, file);
        // A listed category whose file is absent on disk also returns null.
        return File.Exists(path) ? path : null;
    }

    public static BitmapImage? Load(string? absolutePath)
    {
        if (string.IsNullOrEmpty(absolutePath))
        {
            return null;
        }

        lock (Gate)
        {
            if (Cache.TryGetValue(absolutePath, out var cached))
            {
                return cached;
            }
        }

        // The lock is not held while decoding, so two callers may load the same path at once; the
        // later write simply replaces the earlier cache entry.
        BitmapImage? image = null;
        try
        {
            if (File.Exists(absolutePath))
            {
                image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(absolutePath, UriKind.Absolute);
                // OnLoad reads the whole file during EndInit so the file is not kept open, and
                // Freeze lets the finished image be used across threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.EndInit();
                image.Freeze();
            }
        }
        catch
        {
            image = null;
        }

        lock (Gate)
        {
            Cache[absolutePath] = image;
        }

        return image;
    }
}

/// <summary>
/// ConverterParameter: category key (header, account, server, …).
/// </summary>
public sealed class SettingsArtworkImageConverter : IValueConverter
{
    public object? Convert(
        object? value,
        System.Type targetType,
        object? parameter,
        System.Globalization.CultureInfo culture)
    {
        var key = parameter as string ?? value as string;
        var path = SettingsArtwork.Resolve(key);
        return path is null ? null : SettingsArtwork.Load(path);
    }

    public object? ConvertBack(
        object? value,
        System.Type targetType,
        object? parameter,
        System.Globalization.CultureInfo culture) =>
        throw new System.NotSupportedException();
}

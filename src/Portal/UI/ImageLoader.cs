using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Portal.UI;

/// <summary>
/// Attached property that binds an <see cref="Image.Source"/> to an asset id.
/// Resolves the URI on first read, caches the <see cref="BitmapSource"/>,
/// and replaces the source when the id rebinds.
/// </summary>
/// <remarks>
/// <para>
/// Defensive on purpose: an asset id whose URI cannot be resolved leaves the
/// image with no source rather than throwing across the layout pass. Per
/// Art Integration Spec §5.1 the caller is responsible for the broken-image
/// fallback path on its end; this attached property simply does not paint.
/// </para>
/// </remarks>
public static class ImageLoader
{
    /// <summary>Size cap on the decoded-image cache. LRU eviction when exceeded.</summary>
    private const int MaxCacheEntries = 200;

    /// <summary>
    /// Backs <c>ImageLoader.SourceId</c>. Setting it drives the
    /// image decode + cache sequence; reading it returns the
    /// last bound id.
    /// </summary>
    public static readonly DependencyProperty SourceIdProperty =
        DependencyProperty.RegisterAttached(
            "SourceId",
            typeof(string),
            typeof(ImageLoader),
            new PropertyMetadata(null, OnSourceIdChanged));

    /// <summary>
    /// Decoded-image cache keyed by asset id, with LRU eviction (oldest entries drop first).
    /// Bounded at <see cref="MaxCacheEntries"/>; safe across threads via <see cref="_cacheLock"/>.
    /// </summary>
    private static readonly object _cacheLock = new();
    /// <summary>
    /// Ids are compared ignoring case, so "Sword" and "sword" share one decoded bitmap.
    /// </summary>
    private static readonly Dictionary<string, BitmapSource> _cache =
        new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Holds the same keys as _cache, newest first. Both must change together under _cacheLock, or
    /// eviction would remove the wrong entry.
    /// </summary>
    private static readonly LinkedList<string> _lru = new();

    /// <summary>Sets the bound asset id.</summary>
    /// <param name="element">Element to bind.</param>
    /// <param name="value">The asset id, or null to clear.</param>
    public static void SetSourceId(DependencyObject element, string value)
        => element.SetValue(SourceIdProperty, value);

    /// <summary>Gets the currently bound asset id. Null when unbound.</summary>
    /// <param name="element">Element to query.</param>
    /// <returns>The bound asset id, or null.</returns>
    public static string? GetSourceId(DependencyObject element)
        => (string?)element.GetValue(SourceIdProperty);

    /// <summary>
    /// Change callback for <see cref="SourceIdProperty"/>: resolves the asset id to a decoded
    /// <see cref="BitmapSource"/> (cache hit, or a background resolve via
    /// <see cref="LoadAndSet"/>) and assigns it to the bound image's Source, or clears it.
    /// </summary>
    private static void OnSourceIdChanged(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        // Only Image targets are handled; on any other element the property is stored but does
        // nothing.
        if (d is not Image img)
            return;

        // Null, empty or whitespace clears the picture at once, rather than leaving the old
        // picture on a recycled element.
        if (e.NewValue is not string id || string.IsNullOrWhiteSpace(id))
        {
            img.Source = null;
            return;
        }

        // Cache hit: cheap fast-path.
        BitmapSource? cached = null;
        // A lookup plus an LRU move is not atomic, so both run under the lock.
        lock (_cacheLock)
        {
            // The node search is linear, at most 200 nodes at the cap.
            if (_cache.TryGetValue(id, out var existing))
            {
                cached = existing;

                // LRU touch: move key to the front (most-recently-used). The key is matched
                // ignoring case, as the cache matches it.
                var node = _lru.First;
                while (node != null && !string.Equals(node.Value, id, StringComparison.OrdinalIgnoreCase)) node = node.Next;
                // Reusing the node moves it without allocating a new one.
                if (node != null) { _lru.Remove(node); _lru.AddFirst(node); }
            }
        }

        // Even on a hit the assignment is queued; every queued write lands only while its id is
        // still the one bound, so a rebind or clear since then wins.
        if (cached != null)
        {
            // Application.Current must exist; this assumes a running WPF application.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // The cached bitmap is frozen, so one instance can back many images.
                if (GetSourceId(img) == id)
                    img.Source = cached;
            });
            // A hit never touches the resolver.
            return;
        }

        // Cache miss: resolve off the UI thread and only BeginInvoke the
        // final source assignment.
        _ = System.Threading.Tasks.Task.Run(() => LoadAndSet(img, id));
    }

    /// <summary>
    /// Background body of <see cref="OnSourceIdChanged"/>: resolves the URI, then on the UI
    /// thread builds and freezes the <see cref="BitmapImage"/>, caches it (with LRU eviction)
    /// and applies it; on any failure the source is cleared.
    /// </summary>
    private static void LoadAndSet(Image img, string id)
    {
        // Runs on a thread-pool thread; every write to the Image is sent to the dispatcher.
        try
        {
            // An exception here goes to the outer catch, which clears the picture.
            var uriString = ArtworkService.Instance.Resolve(id);
            // A null or empty result means there is no artwork, and the picture is cleared rather
            // than left stale.
            if (string.IsNullOrEmpty(uriString))
            {
                // Clearing is marshalled, because the Image may only be touched on its own thread.
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (GetSourceId(img) == id)
                        img.Source = null;
                });
                // Nothing is cached for a failed lookup, so the next bind for this id resolves
                // again.
                return;
            }

            // Parse once on the bg thread; the resolver gives us a URI literal
            // (resource pack) or a full file:// URI (user-local paths). Both
            // round-trip cleanly into a BitmapImage.UriSource.
            var uri = new Uri(uriString, UriKind.RelativeOrAbsolute);

            // The bitmap is built on the UI thread; only the resolve and the Uri parse run in the
            // background.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // Decode errors are caught here, because the outer try has already returned before
                // this delegate runs.
                try
                {
                    // OnLoad decodes fully during EndInit and releases the file, so the asset can
                    // be replaced while the picture is showing.
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = uri;
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    // Freezing makes the bitmap shareable across images and threads, which the
                    // cache relies on.
                    bitmap.Freeze();

                    // Two misses for one id can both reach here; only the first result is stored.
                    lock (_cacheLock)
                    {
                        // The second bitmap for an id still shows on its image but is not cached,
                        // which keeps _lru free of duplicates.
                        if (!_cache.ContainsKey(id))
                        {
                            // Adding to the map and to the list together keeps their counts equal.
                            _cache[id] = bitmap;
                            // A new entry counts as the most recently used.
                            _lru.AddFirst(id);

                            // LRU eviction: drop oldest entries past cap.
                            if (_cache.Count > MaxCacheEntries)
                            {
                                // With 201 entries after an add, the least recently used one is
                                // removed, bringing the count back to 200.
                                var oldest = _lru.Last;
                                if (oldest != null)
                                {
                                    // Evicting an entry does not clear images that already show
                                    // it; they keep their reference.
                                    _cache.Remove(oldest.Value);
                                    _lru.RemoveLast();
                                }
                            }
                        }
                    }

                    // This image gets its bitmap, whether or not it was cached, unless its id was
                    // rebound or cleared while this load was pending.
                    if (GetSourceId(img) == id)
                        img.Source = bitmap;
                }
                catch
                {
                    // Decode boundary: do not let a corrupted file take down the window.
                    if (GetSourceId(img) == id)
                        img.Source = null;
                }
            });
        }
        catch
        {
            // Resolve threw: clear the source on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // The clear is queued like every other write, so it is skipped once a newer bind
                // has replaced this id.
                if (GetSourceId(img) == id)
                    img.Source = null;
            });
        }
    }
}

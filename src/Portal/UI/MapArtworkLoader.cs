/*
 * Builds paths under an Assets\Images\Maps folder beside the application and loads PNG artwork
 * from them as frozen WPF bitmaps or brushes. A missing file, blank name or decode failure gives
 * null, so callers can draw vector graphics instead. BasePath works out the root once and keeps it
 * in a static field. Every loader and path helper joins that root with a folder constant and a
 * file-name constant. The properties call TryLoadImage on every read, so only the base path is
 * cached, never an image.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Portal.UI
{
    /// <summary>
    /// Loads optional PNG artwork from Assets\Images\Maps at runtime.
    ///
    /// Every load is nullable — a missing or malformed file returns null and
    /// the caller falls back to drawn vector graphics, so the map never breaks
    /// if an image is absent.
    ///
    /// Artwork layout:
    ///   Realm\map-realm-background.png
    ///   Regions\map-region-{areaId}.png
    ///   Biomes\map-biome-{name}.png
    ///   Markers\map-marker-*.png
    ///   Interface\map-control-*.png
    /// </summary>
    public static class MapArtworkLoader
    {
        // Folder names under the maps asset directory.
        public const string RealmSubdir = "Realm";
        public const string RegionsSubdir = "Regions";
        public const string BiomesSubdir = "Biomes";
        public const string MarkersSubdir = "Markers";
        public const string SettlementsSubdir = "Settlements";
        public const string LandmarksSubdir = "Landmarks";
        public const string InterfaceSubdir = "Interface";

        /// <summary>
        /// Null until the first BasePath call, then keeps the joined root for the rest of the
        /// process.
        /// </summary>
        private static string? _basePath;

        // File names.
        public const string RealmBackgroundFile = "map-realm-background.png";

        public const string BiomeForestFile = "map-biome-forest.png";
        public const string BiomeDesertFile = "map-biome-desert.png";
        public const string BiomeRockyShoreFile = "map-biome-rocky-shore.png";

        public const string MarkerPlayerFile = "map-marker-player.png";
        public const string MarkerSettlementFile = "map-marker-settlement.png";
        public const string MarkerLandmarkFile = "map-marker-landmark.png";
        public const string MarkerCapitalFile = "map-marker-capital.png";

        public const string MarkerCityFile = "map-marker-city.png";
        public const string MarkerTownFile = "map-marker-town.png";

        public const string ControlZoomInFile = "map-control-zoom-in.png";
        public const string ControlZoomOutFile = "map-control-zoom-out.png";
        public const string ControlResetFile = "map-control-reset.png";
        public const string ControlFitFile = "map-control-fit.png";
        public const string ControlPanFile = "map-control-pan.png";

        private static string BasePath()
        {
            // AppContext.BaseDirectory is the application's own folder, so the result looks like
            // {appdir}\Assets\Images\Maps no matter what the working directory is.
            if (_basePath == null)
            {
                _basePath = Path.Combine(AppContext.BaseDirectory,
                    "Assets", "Images", "Maps");
            }

            return _basePath;
        }

        /// <summary>
        /// Loads the file as a tileable ImageBrush. Returns null when the file
        /// does not exist or fails to decode.
        /// </summary>
        public static ImageBrush? TryLoadBrush(string subdir, string filename)
        {
            // There is no blank-name guard here, unlike TryLoadImage. With an empty filename the
            // path names the folder itself, and File.Exists returns false for folders, so the
            // result is still null.
            string path = Path.Combine(BasePath(), subdir, filename);
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // The base directory is absolute, so this parses as a file URI to the PNG on disk.
                bitmap.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                // OnLoad reads and decodes the whole file during EndInit and then releases it. The
                // file stays unlocked, and decode errors are thrown inside this try rather than
                // later at render time.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                // Freezing makes the bitmap read-only and lets it be shared across threads.
                bitmap.Freeze();

                // Only the bitmap is frozen. The brush is returned unfrozen, so the caller can
                // still set its tiling and viewport.
                return new ImageBrush(bitmap);
            }
            catch (Exception)
            {
                // Any failure, such as corrupt data, an I/O error or access denied, is reported
                // the same way as a missing file.
                return null;
            }
        }

        /// <summary>
        /// Loads the file as an image. Returns null when the file does not
        /// exist or fails to decode.
        /// </summary>
        public static BitmapImage? TryLoadImage(string subdir, string filename)
        {
            // RegionFile returns an empty name for a blank area id, and this check turns that into
            // null without touching the disk.
            if (string.IsNullOrWhiteSpace(subdir) || string.IsNullOrWhiteSpace(filename))
            {
                return null;
            }

            string path = Path.Combine(BasePath(), subdir, filename);
            // A file deleted between this check and the load lands in the catch below and also
            // gives null.
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Absolute path for a map asset, whether or not it exists.
        /// </summary>
        public static string ImagePath(string subdir, string filename)
        {
            // Only joins the parts: no existence check and no blank-argument check.
            return Path.Combine(BasePath(), subdir, filename);
        }

        public static bool Exists(string subdir, string filename)
        {
            // A blank filename short-circuits to false. The subdir is not checked.
            return !string.IsNullOrWhiteSpace(filename) &&
                   File.Exists(ImagePath(subdir, filename));
        }

        public static BitmapImage? RealmBackground
        {
            // Every read decodes the file again, so a caller that needs it repeatedly should hold
            // on to the result.
            get { return TryLoadImage(RealmSubdir, RealmBackgroundFile); }
        }

        /// <summary>
        /// Region artwork is looked up by the area's own id, so a new
        /// area only needs a map-region-{id}.png to get premade art.
        /// </summary>
        public static string RegionFile(string? areaId)
        {
            // The id is inserted as given: "north-coast" gives "map-region-north-coast.png", while
            // null or "  " gives an empty string.
            return !string.IsNullOrWhiteSpace(areaId)
                ? $"map-region-{areaId}.png"
                : string.Empty;
        }

        public static BitmapImage? RegionImage(string? areaId)
        {
            // A blank id yields an empty file name, which TryLoadImage rejects, so the result is
            // null.
            return TryLoadImage(RegionsSubdir, RegionFile(areaId));
        }

        public static BitmapImage? BiomeForest
        {
            get { return TryLoadImage(BiomesSubdir, BiomeForestFile); }
        }

        public static BitmapImage? BiomeDesert
        {
            get { return TryLoadImage(BiomesSubdir, BiomeDesertFile); }
        }

        public static BitmapImage? BiomeRockyShore
        {
            get { return TryLoadImage(BiomesSubdir, BiomeRockyShoreFile); }
        }

        public static BitmapImage? MarkerPlayer
        {
            // Each marker getter reads its own file under Markers; one missing marker leaves the
            // others unaffected.
            get { return TryLoadImage(MarkersSubdir, MarkerPlayerFile); }
        }

        public static BitmapImage? MarkerSettlement
        {
            get { return TryLoadImage(MarkersSubdir, MarkerSettlementFile); }
        }

        public static BitmapImage? MarkerLandmark
        {
            get { return TryLoadImage(MarkersSubdir, MarkerLandmarkFile); }
        }

        public static BitmapImage? MarkerCapital
        {
            get { return TryLoadImage(MarkersSubdir, MarkerCapitalFile); }
        }

        public static BitmapImage? MarkerCity
        {
            get { return TryLoadImage(MarkersSubdir, MarkerCityFile); }
        }

        public static BitmapImage? MarkerTown
        {
            get { return TryLoadImage(MarkersSubdir, MarkerTownFile); }
        }

        public static BitmapImage? ControlZoomIn
        {
            // Control icons come from the Interface folder, and each one can be absent
            // independently.
            get { return TryLoadImage(InterfaceSubdir, ControlZoomInFile); }
        }

        public static BitmapImage? ControlZoomOut
        {
            get { return TryLoadImage(InterfaceSubdir, ControlZoomOutFile); }
        }

        public static BitmapImage? ControlReset
        {
            get { return TryLoadImage(InterfaceSubdir, ControlResetFile); }
        }

        public static BitmapImage? ControlFit
        {
            get { return TryLoadImage(InterfaceSubdir, ControlFitFile); }
        }

        public static BitmapImage? ControlPan
        {
            // Each getter returns a new BitmapImage on every read, so two reads are never the same
            // object even when the file is unchanged.
            get { return TryLoadImage(InterfaceSubdir, ControlPanFile); }
        }
    }
}

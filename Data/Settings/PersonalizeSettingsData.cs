/*
 * Fixed palettes and bundled wallpaper resources for personalization. They are built once in the
 * static constructor and exposed as static get-only lists. Colors are "#RRGGBB" hex strings. The
 * wallpaper and thumbnail lists are in matching order (wallpaper1 to wallpaper5 and their
 * thumbnails), so an index picks a wallpaper and its thumbnail together.
 */
#nullable enable

using System.Collections.Generic;
using Android.Media;

namespace Com.TalmeRex.Launcher.WinX.Data.Settings
{
    /// <summary>
    /// Personalization data
    /// </summary>
    public class PersonalizeSettingsData
    {
        static PersonalizeSettingsData()
        {
            // Ten theme colors.
            ThemeColors = new List<string>() {
                "#1F1F1F",
                "#270001",
                "#002D4F",
                "#4C4A48",
                "#744DA9",
                "#363242",
                "#084234",
                "#2D0842",
                "#43003B",
                "#607D8B"
    };

            // Ten tile colors.
            TileColors = new List<string>() {
                "#0056A3",
                "#1C87DB",
                "#BE0050",
                "#0097B9",
                "#677588",
                "#8764B8",
                "#1CBAA0",
                "#009688",
                "#FF9800",
                "#795548"
   };

            // Nine badge colors, one fewer than the theme and tile palettes.
            BadgeColors = new List<string>() {
                "#FF0000",
                "#E35343",
                "#0000FF",
                "#02ACF1",
                "#98CA51",
                "#F7C912",
                "#BFA78B",
                "#A47459",
                "#333233"
                };

            // Eleven desktop colors; "#1C87DB" also appears among the tile colors and "#002D4F"
            // among the theme colors.
            DesktopColors = new List<string>() {
                "#018574",
                "#1C87DB",
                "#6DBCFF",
                "#DD3468",
                "#486860",
                "#7E735F",
                "#CA5010",
                "#002D4F",
                "#9897D9",
                "#515C6B",
                "#314221"
                };

            WallPaperDrawables = new List<int>() {
                 Resource.Drawable.wallpaper1,
                 Resource.Drawable.wallpaper2,
                 Resource.Drawable.wallpaper3,
                 Resource.Drawable.wallpaper4,
                 Resource.Drawable.wallpaper5
            };

            // Keep this list the same length and in the same order as WallPaperDrawables.
            WallPaperThumbnails = new List<int>() {
                 Resource.Drawable.wallpaper1_thumbnail,
                 Resource.Drawable.wallpaper2_thumbnail,
                 Resource.Drawable.wallpaper3_thumbnail,
                 Resource.Drawable.wallpaper4_thumbnail,
                 Resource.Drawable.wallpaper5_thumbnail
            };
        }

        /// <summary>
        /// The properties have no setter, but the lists themselves can still be changed by callers.
        /// </summary>
        public static IList<string> TileColors { get; }
        public static IList<string> ThemeColors { get; }

        public static IList<string> BadgeColors { get; }


        public static IList<string> DesktopColors { get; }
        public static IList<int> WallPaperDrawables { get; }

        public static IList<int> WallPaperThumbnails { get; }
    }

    /// <summary>
    /// Pairs an id with a wallpaper drawable resource and its thumbnail resource.
    /// </summary>
    public class WallpaperThumbnail
    {
        public int Id { get; set; }
        public int WallpaperResource { get; set; }
        public int WallpaperThumbnailResource { get; set; }
    }
}

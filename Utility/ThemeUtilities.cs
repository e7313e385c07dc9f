/*
 * Applies the light or dark launcher theme to an activity and serves the launcher's palette as
 * lazily computed colors cached in static fields. Each color property fills its backing field on
 * first read, either by resolving a theme attribute through FetchColor or by running
 * InitializeColors. InitializeColors derives most of the palette in one locked pass from the
 * settings' theme color, transparency percentages and dark-mode flags. Transparency travels in hex
 * strings: AddTransparencyToColor swaps a percentage-derived alpha byte into the color code before
 * it is parsed. Call OnActivityCreateSetTheme before reading colors, since it clears the caches
 * and records the IsDarkMode flag that InitializeColors and the weight helpers branch on.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    public class ThemeUtilities
    {
        /// <summary>
        /// Serializes InitializeColors so that concurrent first reads compute the shared palette
        /// once; the getters themselves read the fields without taking it.
        /// </summary>
        private static readonly object lockOject = new object();

        /// <summary>
        /// Null means not yet computed; ResetColors sets this and most other cached colors back to
        /// null so the next read recomputes them from the current theme and settings.
        /// </summary>
        private static Color? myTextColor;

        private static Color? myDullTextColor;

        private static Color? myTextContrastColor;

        private static Color? myDullTextContrastColor;

        private static Color? myLessDullTextContrastColor;

        /// <summary>
        /// Read from a color resource on first use and not cleared by ResetColors, so it keeps its
        /// first value until the process ends.
        /// </summary>
        private static Color? dividerMask;

        private static Color? outlineColor1;

        private static Color? dynamicViewOutlineColor;

        private static Color? windowColor;

        private static Color? windowColorWithTransparency;

        private static Color? windowContentColor;

        private static Color? windowColorGradient1;

        private static Color? windowColorGradient2;

        private static Color? unpressedButtonColor;        

        private static Color? searchViewBackgroundColor;

        private static Color? pressedButtonColor;

        private static Color? iconizedButtonColor;

        private static Color? themeColorWithTransparency;

        /// <summary>
        /// Also cleared on its own by ResetTaskbarColorWithTransparency; its getter rebuilds it
        /// directly rather than through InitializeColors.
        /// </summary>
        private static Color? taskbarColorWithTransparency;

        private static Color? themeColorWithNoTransparency;

        /// <summary>
        /// Parsed from the TilesColor setting and cleared only by ResetTileColor, not by
        /// ResetColors.
        /// </summary>
        private static Color? hardCodedTileColor;

        /// <summary>
        /// Resolves dark mode from the settings and applies the matching style; the caches are
        /// cleared first so no color from the previous theme survives into the new one.
        /// </summary>
        public static void OnActivityCreateSetTheme(Activity activity)
        {
            LauncherSettings launcherSettings = MainActivityBase.MainActivityInstance.LauncherSettings;

            ColorScheme colorScheme = launcherSettings.ColorScheme;

            ResetColors();

            // Starts false, so ColorScheme.Light or any value not listed in the switch yields the
            // light theme.
            bool isDarkMode = false;
            switch (colorScheme)
            {
                case ColorScheme.Dark:
                    isDarkMode = true;
                    break;

                case ColorScheme.System:
                    // System follows the device's night mode: a set NightYes bit in UiMode means
                    // dark.
                    isDarkMode = (activity.Resources.Configuration.UiMode & UiMode.NightYes) > 0;
                    break;
            }
            // Stored on the settings before SetTheme because InitializeColors and
            // ChangeNonTransparentThemeColorWeight branch on IsDarkMode rather than on the applied
            // style.
            launcherSettings.IsDarkMode = isDarkMode;

            int themeId = isDarkMode ? Resource.Style.DarkTheme : Resource.Style.LightTheme;

            activity.SetTheme(themeId);
        }

        /// <summary>
        /// Clears every cached color except dividerMask and hardCodedTileColor, so the next read of
        /// each property recomputes it.
        /// </summary>
        public static void ResetColors()
        {
            myTextColor = null;
            myDullTextColor = null;
            myDullTextContrastColor = null;
            myLessDullTextContrastColor = null;
            myTextContrastColor = null;
            outlineColor1 = null;
            dynamicViewOutlineColor = null;
            windowColor = null;
            windowColorWithTransparency = null;
            windowContentColor = null;
            windowColorGradient1 = null;
            windowColorGradient2 = null;
            themeColorWithTransparency = null;
            taskbarColorWithTransparency = null;
            themeColorWithNoTransparency = null;
            unpressedButtonColor = null;            
            pressedButtonColor = null;
            searchViewBackgroundColor = null;
            iconizedButtonColor = null;
        }

        /// <summary>
        /// Clears only the taskbar color so the next read rebuilds it from
        /// TaskbarTransparencyPercentage without touching the rest of the palette.
        /// </summary>
        public static void ResetTaskbarColorWithTransparency()
        {
            taskbarColorWithTransparency = null;
        }


        /// <summary>
        /// Resolved from the current theme's my_text_color attribute on first read; the text colors
        /// below follow the same pattern with their own attributes, so they depend on which style
        /// OnActivityCreateSetTheme applied.
        /// </summary>
        public static Color MyTextColor
        {
            get
            {
                if (!myTextColor.HasValue)
                {
                    myTextColor = FetchColor(Resource.Attribute.my_text_color);
                }
                return myTextColor.Value;
            }
        }

        public static Color MyDullTextColor
        {
            get
            {
                if (!myDullTextColor.HasValue)
                {
                    myDullTextColor = FetchColor(Resource.Attribute.my_dull_text_color);
                }
                return myDullTextColor.Value;
            }
        }

        public static Color DividerMask
        {
            get
            {
                if (!dividerMask.HasValue)
                {
                    MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;
                    dividerMask = BaseUtilities.ConvertColorResourceToColor(mainActivity, Resource.Color.dividerMask);
                }
                return dividerMask.Value;
            }
        }

        public static Color MyDullTextContrastColor
        {
            get
            {
                if (!myDullTextContrastColor.HasValue)
                {
                    myDullTextContrastColor = FetchColor(Resource.Attribute.my_dull_text_contrast_color);
                }
                return myDullTextContrastColor.Value;
            }
        }

        public static Color MyLessDullTextContrastColor
        {
            get
            {
                if (!myLessDullTextContrastColor.HasValue)
                {
                    myLessDullTextContrastColor = FetchColor(Resource.Attribute.my_less_dull_text_contrast_color);
                }
                return myLessDullTextContrastColor.Value;
            }
        }

        public static Color MyTextContrastColor
        {
            get
            {
                if (!myTextContrastColor.HasValue)
                {
                    myTextContrastColor = FetchColor(Resource.Attribute.my_text_contrast_color);
                }
                return myTextContrastColor.Value;
            }
        }



        public static void ResetTileColor()
        {
            hardCodedTileColor = null;
        }

        /// <summary>
        /// Returns the fixed tile color from settings when DoNotShowTilesInThemeColor is set,
        /// otherwise the unpressed button color of the current palette.
        /// </summary>
        public static Android.Graphics.Color TileColor
        {
            get
            {
                MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;
                // The fixed color is parsed and cached even when the palette color is returned, so
                // a TilesColor that ParseColor rejects throws here in both cases.
                if (!hardCodedTileColor.HasValue)
                {
                    hardCodedTileColor =Android.Graphics.Color.ParseColor(mainActivity.LauncherSettings.TilesColor);
                }
                return mainActivity.LauncherSettings.DoNotShowTilesInThemeColor     
                    ? hardCodedTileColor.Value  :UnpressedButtonColor;
            }
        }

        /// <summary>
        /// As in the palette getters below, a null field triggers InitializeColors, which fills all
        /// of these fields in one pass.
        /// </summary>
        public static Android.Graphics.Color ThemeColorWithNoTransparency
        {
            get
            {
                if (!themeColorWithNoTransparency.HasValue)
                {
                    InitializeColors();
                }
                return themeColorWithNoTransparency.Value;
            }
        }

        public static Android.Graphics.Color ThemeColorWithTransparency
        {
            get
            {
                if (!themeColorWithTransparency.HasValue)
                {
                    InitializeColors();
                }
                return themeColorWithTransparency.Value;
            }
        }

        /// <summary>
        /// Computed on its own rather than through InitializeColors, so
        /// ResetTaskbarColorWithTransparency can refresh it alone.
        /// </summary>
        public static Android.Graphics.Color TaskbarColorWithTransparency
        {
            get
            {
                if (!taskbarColorWithTransparency.HasValue)
                {
                    taskbarColorWithTransparency = GetTaskbarColorWithTransparency(MainActivityBase.MainActivityInstance);
                }
                return taskbarColorWithTransparency.Value;
            }
        }

        public static Color OutlineColor1
        {
            get
            {
                if (!outlineColor1.HasValue)
                {
                    InitializeColors();
                }
                return outlineColor1.Value;
            }
        }
        public static Color DynamicViewOutlineColor
        {
            get
            {
                if (!dynamicViewOutlineColor.HasValue)
                {
                    InitializeColors();
                }
                return dynamicViewOutlineColor.Value;
            }
        }
        public static Color WindowColor
        {
            get
            {
                if (!windowColor.HasValue)
                {
                    InitializeColors();
                }
                return windowColor.Value;
            }
        }

        public static Color WindowColorWithTransparency
        {
            get
            {
                if (!windowColorWithTransparency.HasValue)
                {
                    InitializeColors();
                }
                return windowColorWithTransparency.Value;
            }
        }

        public static Color WindowContentColor
        {
            get
            {
                if (!windowContentColor.HasValue)
                {
                    InitializeColors();
                }
                return windowContentColor.Value;
            }
        }

        public static Color WindowColorGradient1
        {
            get
            {
                if (!windowColorGradient1.HasValue)
                {
                    InitializeColors();
                }
                return windowColorGradient1.Value;
            }
        }

        public static Color WindowColorGradient2
        {
            get
            {
                if (!windowColorGradient2.HasValue)
                {
                    InitializeColors();
                }
                return windowColorGradient2.Value;
            }
        }

        public static Color IconizedButtonColor
        {
            get
            {
                if (!iconizedButtonColor.HasValue)
                {
                    InitializeColors();
                }
                return iconizedButtonColor.Value;
            }
        }



        public static Color UnpressedButtonColor
        {
            get
            {
                if (!unpressedButtonColor.HasValue)
                {
                    InitializeColors();
                }
                return unpressedButtonColor.Value;
            }
        }

        public static Color SearchViewBackgroundColor
        {
            get
            {
                if (!searchViewBackgroundColor.HasValue)
                {
                    InitializeColors();
                }
                return searchViewBackgroundColor.Value;
            }
        }

        public static Color PressedButtonColor
        {
            get
            {
                if (!pressedButtonColor.HasValue)
                {
                    InitializeColors();
                }
                return pressedButtonColor.Value;
            }
        }

        /// <summary>
        /// Derives the whole dynamic palette at once; the order of steps matters because later
        /// values read ones computed earlier.
        /// </summary>
        private static void InitializeColors()
        {
            lock (lockOject)
            {
                // windowContentColor serves as the done marker: a thread that waited on the lock
                // returns here once another has already filled the palette.
                if (windowContentColor != null)
                {
                    return;
                }
                MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;
                LauncherSettings launcherSettings = mainActivity.LauncherSettings;

                themeColorWithTransparency = GetThemeColorWithTransparency(mainActivity);

                taskbarColorWithTransparency = GetTaskbarColorWithTransparency(mainActivity);

                themeColorWithNoTransparency = GetThemeColorWithNoTransparency(mainActivity);

                // The three gradient masks are fetched in both modes but only used in dark mode
                // without SuperDarkMode.
                Color mask1 = BaseUtilities.ConvertColorResourceToColor(mainActivity, Resource.Color.gradient0Mask);
                Color mask2 = BaseUtilities.ConvertColorResourceToColor(mainActivity, Resource.Color.gradient1Mask);
                Color mask3 = BaseUtilities.ConvertColorResourceToColor(mainActivity, Resource.Color.gradient2Mask);
                // Dark mode takes the fixed mask resources, or pure black in SuperDarkMode; light
                // mode tints the theme color with alpha values 20, 25 and 30 for the content and
                // the two gradient stops.
                windowContentColor = launcherSettings.IsDarkMode ? (launcherSettings.SuperDarkMode ? Android.Graphics.Color.Black : mask1) : GetTonedDownThemeColor(mainActivity, 20);

                windowColorGradient1 =
                    launcherSettings.IsDarkMode ? (launcherSettings.SuperDarkMode ? Android.Graphics.Color.Black : mask2) : GetTonedDownThemeColor(mainActivity, 25);

                windowColorGradient2 =
                    launcherSettings.IsDarkMode ? (launcherSettings.SuperDarkMode ? Android.Graphics.Color.Black : mask3) : GetTonedDownThemeColor(mainActivity, 30);

                if (launcherSettings.IsDarkMode)
                {
                    // Dark window color is the translucent theme color passed through
                    // ChangeColorWeight with 80, unless SuperDarkMode forces black.
                    windowColor = launcherSettings.SuperDarkMode ? Android.Graphics.Color.Black : GetWeightedThemeColor(mainActivity, 80);

                    pressedButtonColor = (BaseUtilities.ConvertColorResourceToColor(mainActivity, Resource.Color.buttonPressedMaskDark));
                    unpressedButtonColor = (BaseUtilities.ConvertColorResourceToColor(mainActivity, Resource.Color.buttonReleasedMaskDark));
                    searchViewBackgroundColor = (BaseUtilities.ConvertColorResourceToColor(mainActivity, Resource.Color.searchViewMaskDark));
                    iconizedButtonColor = unpressedButtonColor;
                }
                else
                {
                    // Reads the my_text_contrast_color attribute, so the activity's style must
                    // already be set; the next line copies windowColorGradient2, which is why the
                    // gradients are computed before this branch.
                    windowColor = MyTextContrastColor;
                    iconizedButtonColor = windowColorGradient2;
                    pressedButtonColor = (BaseUtilities.ConvertColorResourceToColor(mainActivity, Resource.Color.buttonPressedMaskLight));
                    unpressedButtonColor = (BaseUtilities.ConvertColorResourceToColor(mainActivity, Resource.Color.buttonReleasedMaskLight));
                    searchViewBackgroundColor = (BaseUtilities.ConvertColorResourceToColor(mainActivity, Resource.Color.searchViewMaskLight));
                }

                // Runs after the branch so windowColor is set, applying the general
                // TransparencyPercentage to it.
                windowColorWithTransparency = GetTranslucentColor(windowColor.Value, launcherSettings.TransparencyPercentage);

                // Opaque theme color with each channel moved 10 percent toward black in light mode
                // or toward white in dark mode; both outline colors share this value.
                dynamicViewOutlineColor = ChangeNonTransparentThemeColorWeight(0.9);

                outlineColor1 = dynamicViewOutlineColor;
            }
        }

        /// <summary>
        /// Pulls each channel of the opaque theme color toward black in light mode or toward white
        /// in dark mode; weight 1.0 leaves it unchanged and smaller weights move it further.
        /// </summary>
        public static Android.Graphics.Color ChangeNonTransparentThemeColorWeight(double weight)
        {
            MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;
            Android.Graphics.Color themeColor = GetThemeColorWithNoTransparency(mainActivity);
            int r = ConvertColorPartWeight(!mainActivity.LauncherSettings.IsDarkMode, themeColor.R, weight);
            int g = ConvertColorPartWeight(!mainActivity.LauncherSettings.IsDarkMode, themeColor.G, weight);
            int b = ConvertColorPartWeight(!mainActivity.LauncherSettings.IsDarkMode, themeColor.B, weight);

            Android.Graphics.Color newColor = BaseUtilities.GetColorFromRGBA(r, g, b, 1, true);

            return newColor;
        }

        /// <summary>
        /// Example: colorPart 200 with weight 0.9 gives 180 when darkening, and 255 - (int)(55 *
        /// 0.9) = 255 - 49 = 206 when lightening; the cast truncates toward zero.
        /// </summary>
        public static int ConvertColorPartWeight(bool makeItDarker, int colorPart, double weight)
        {
            if (makeItDarker)
            {
                return (int)(colorPart * weight);
            }
            else
            {
                return 255 - (int)((255 - colorPart) * weight);
            }
        }

        /// <summary>
        /// Resolves a theme attribute on the main activity's current theme and falls back to white
        /// if anything in the lookup throws.
        /// </summary>
        private static Android.Graphics.Color FetchColor(int colorResource)
        {
            try
            {
                TypedValue typedValue = new TypedValue();

                global::Android.Content.Res.Resources.Theme theme = MainActivityBase.MainActivityInstance.Theme;
                theme.ResolveAttribute(colorResource, typedValue, true);
                int c = typedValue.Data;

                return ConvertToColor(c);
            }
            catch
            {
                return Android.Graphics.Color.White;
            }
        }

        /// <summary>
        /// Keeps the red, green and blue channels and rebuilds the color with 255 as alpha, so any
        /// alpha in the attribute value is dropped.
        /// </summary>
        private static Android.Graphics.Color ConvertToColor(int colorInt)
        {
            int r = Android.Graphics.Color.GetRedComponent(colorInt);
            int g = Android.Graphics.Color.GetGreenComponent(colorInt);
            int b = Android.Graphics.Color.GetBlueComponent(colorInt);

            return BaseUtilities.GetColorFromRGBA(r, g, b, 255, false);
        }
       

        /// <summary>
        /// Percentage 100 first gives a fully transparent theme color (alpha 00), which
        /// AddAlphaToColor then combines with alphaNumber.
        /// </summary>
        private static Android.Graphics.Color GetTonedDownThemeColor(MainActivityBase mainActivity, int alphaNumber)
        {
            Android.Graphics.Color color = GetTranslucentColor(mainActivity.LauncherSettings.ThemeColor, 100);
            Android.Graphics.Color tonedColor = BaseUtilities.AddAlphaToColor(color, alphaNumber);

            return tonedColor;
        }

        private static Android.Graphics.Color GetWeightedThemeColor(MainActivityBase mainActivity, int multiplierPercentage)
        {
            Android.Graphics.Color themeColor = GetThemeColorWithTransparency(mainActivity);
            return BaseUtilities.ChangeColorWeight(themeColor, multiplierPercentage, true);
        }

        private static Android.Graphics.Color GetThemeColorWithTransparency(MainActivityBase mainActivity)
        {
            LauncherSettings launcherSettings = mainActivity.LauncherSettings;
            Android.Graphics.Color themeColor = GetTranslucentColor(launcherSettings.ThemeColor, launcherSettings.TransparencyPercentage);
            
            return themeColor;
        }

        private static Android.Graphics.Color GetTaskbarColorWithTransparency(MainActivityBase mainActivity)
        {
            LauncherSettings launcherSettings = mainActivity.LauncherSettings;
            Android.Graphics.Color themeColor = GetTranslucentColor(launcherSettings.ThemeColor, launcherSettings.TaskbarTransparencyPercentage);

            return themeColor;
        }

        /// <summary>
        /// Percentage 0 maps to alpha FF, giving an opaque theme color.
        /// </summary>
        private static Android.Graphics.Color GetThemeColorWithNoTransparency(MainActivityBase mainActivity)
        {
            LauncherSettings launcherSettings = mainActivity.LauncherSettings;
            Android.Graphics.Color themeColor = GetTranslucentColor(launcherSettings.ThemeColor, 0);
            return themeColor;
        }

        /// <summary>
        /// A null code from AddTransparencyToColor, caused by null or empty input or a percentage
        /// above 100, becomes an ArgumentException instead of reaching ParseColor.
        /// </summary>
        private static Android.Graphics.Color GetTranslucentColor(string colorHexCode, int transparencyPercentage)
        {
            string colorCode = AddTransparencyToColor(colorHexCode, transparencyPercentage);
            if (!string.IsNullOrEmpty(colorCode))
            {
                Android.Graphics.Color newColor = Android.Graphics.Color.ParseColor(colorCode);
                return newColor;
            }
            else
            {
                throw new ArgumentException("colorHexCode " + colorHexCode + " is invalid");
            }
        }

        /// <summary>
        /// Round-trips through a hex string so Color values get the same alpha replacement as hex
        /// codes.
        /// </summary>
        private static Android.Graphics.Color GetTranslucentColor(Android.Graphics.Color color, int transparencyPercentage)
        {
            string colorCode = BaseUtilities.GetHexString(color, true);
            return GetTranslucentColor(colorCode, transparencyPercentage);
        }

        /// <summary>
        /// Replaces the alpha byte of a #RRGGBB or #AARRGGBB code. Example: #3366CC at 30 percent
        /// becomes #B23366CC, and #803366CC loses its 80 and ends the same. The first character is
        /// dropped without checking that it is a hash.
        /// </summary>
        private static string AddTransparencyToColor(string colorHexCode, int transparencyPercentage)
        {
            if (!string.IsNullOrEmpty(colorHexCode) && transparencyPercentage <= 100)
            {
                String alphaHexString = ConvertToHex(transparencyPercentage);
                String colorWithoutHash = colorHexCode[1..];
                if (colorWithoutHash.Length == 8)
                {
                    colorWithoutHash = colorWithoutHash[2..];
                }
                return "#" + alphaHexString + colorWithoutHash;
            }
            else
                return null;
        }

        /// <summary>
        /// The input is transparency, so alpha is inverted with integer division: 0 gives 255 (FF),
        /// 30 gives 178 (B2), and 100 gives 0, which is padded to 00 so the code keeps two alpha
        /// digits.
        /// </summary>
        private static string ConvertToHex(int transparencyPercentage)
        {
            int alpha = (255 * (100 - transparencyPercentage)) / 100;
            string hexString = $"{alpha:X}";
            return (hexString.Length < 2 ? "0" : "") + hexString;
        }
    }
}

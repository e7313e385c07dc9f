/*
 * Builds a help window that shows three groups of demo-video app tiles and a list of collapsible
 * question-and-answer entries read from an XML resource. Construction only inflates the layout.
 * InitializeWindowAsync must run next, because it stores the shell, the host activity and the
 * corner radius that the section builders and the click handler read. ParseHelpDataXml produces
 * the FAQ entries, and InflateQuerySection turns each one into a control inside the shared
 * container. Clicks on that container or on the view itself go to the host activity and window
 * manager, and Dispose tears down the children of all four containers.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

using System.Xml;

using static Android.Views.ViewGroup;

using Activity = Android.App.Activity;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class HelpPageView : LinearLayout,IWindow
    {
        /// <summary>
        /// Parent for the generated FAQ controls; it is also a click target and is cleared on
        /// dispose.
        /// </summary>
        private LinearLayout expandableControlContainer;
        private ExpandableControl introductionVideoSection;
        private ExpandableControl walkthroughVideoSection;
        private ExpandableControl versionReleaseVideoSection;
        /// <summary>
        /// Guards Dispose so the child teardown runs at most once.
        /// </summary>
        private bool isDisposed = false;

        private static readonly string TAG = "TalmeRexWinX_" + nameof(HelpPageView);

        /// <summary>
        /// Set in InitializeWindowAsync to 0 in legacy mode and otherwise to the device control
        /// margin. A margin of 8, for example, gives radius 8 on every section and FAQ entry.
        /// </summary>
        private int roundedCornerRadius;

        public MainActivityBase MainActivity { get; private set; }

        public IWindowView Shell { get; private set; }

        public string WindowViewId { get; private set; }

        //We need the constructors defined for the inflator otherwise we will get a MissingMethodException
        public HelpPageView(Context context)
            : base(context)
        {
            DrawViews(context);
        }

        public HelpPageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            DrawViews(context);
        }

        public HelpPageView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        /// <summary>
        /// Wraps an existing Java peer and skips DrawViews, so no layout is inflated on this path.
        /// </summary>
        protected HelpPageView(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Inflates the HelpPage layout with this view as its parent, then makes the view fill its
        /// parent as a vertical, non-focusable list.
        /// </summary>
        private void DrawViews(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.HelpPage, this);
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
            Focusable = false;
        }

        /// <summary>
        /// Always completes with false and takes no other action on a back press.
        /// </summary>
        async Task<bool> IWindow.TryToActOnBackbuttonPressAsync()
        {
            await Task.Delay(0);

            return false;
        }

        public async Task InitializeWindowAsync(IWindowView shell, string windowId, object input)
        {
            await Task.Delay(0);

            Shell = shell;
            // The cast throws if the hosting context is not a MainActivity. MainActivity and
            // roundedCornerRadius must be assigned before the section initializers below, because
            // those read both.
            MainActivity = (MainActivity)Context;
            roundedCornerRadius = MainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 : MainActivity.DeviceConstants.ControlMargin;

            WindowViewId = windowId;

            InitializeIntroductionVideoSection();

            InitializeWalkthroughVideoSection();

            InitializeVersionReleaseVideoSection();

            expandableControlContainer = FindViewById<LinearLayout>(Resource.Id.helpViewContainer);
            // The container and this view share one handler, so a tap on either runs the same
            // logic.
            expandableControlContainer.Click += HelpView_Click;

            Click += HelpView_Click;

            // FAQ controls are appended after the inflated content, in the order the entries
            // appear in the XML.
            var helpDataCollection = ParseHelpDataXml();

            foreach (var helpData in helpDataCollection)
            {
                InflateQuerySection(expandableControlContainer, helpData);
            }
        }

        private void InitializeIntroductionVideoSection()
        {
            introductionVideoSection = FindViewById<ExpandableControl>(Resource.Id.introductionVideosSection);
            // Tiles are added in the enumeration order of the dictionary's values.
            var welcomeVideoApps = MainActivity.AppService.WelcomeVideoApps;

            InitializeVideoSection(MainActivity, introductionVideoSection, welcomeVideoApps.Values, roundedCornerRadius);
        }

        private void InitializeWalkthroughVideoSection()
        {
            walkthroughVideoSection = FindViewById<ExpandableControl>(Resource.Id.walkthroughVideosSection);
            var walkthroughVideoApps = MainActivity.AppService.WalkthroughVideoApps;

            InitializeVideoSection(MainActivity, walkthroughVideoSection, walkthroughVideoApps.Values, roundedCornerRadius);
        }

        private void InitializeVersionReleaseVideoSection()
        {
            versionReleaseVideoSection = FindViewById<ExpandableControl>(Resource.Id.versionReleaseVideosSection);
            var walkthroughVideoApps = MainActivity.AppService.VersionReleaseVideoApps;

            // Only this section is hidden when it has no apps; the other two sections stay visible
            // even when empty.
            if (walkthroughVideoApps != null && walkthroughVideoApps.Count > 0)
            {
                InitializeVideoSection(MainActivity, versionReleaseVideoSection, walkthroughVideoApps, roundedCornerRadius);
            }
            else
            {
                versionReleaseVideoSection.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Styles the section with the window gradient, the given corner radius and the outline
        /// colour. It then adds one DemoAppControl per app, each initialized with the flag set to
        /// true.
        /// </summary>
        private static void InitializeVideoSection(MainActivityBase mainActivity, ExpandableControl videoIntroductionSection, IEnumerable<DesktopApp> videoApps,
                int roundedCornerRadius)
        {
            videoIntroductionSection.SetRoundedViewColorAndRadius(ThemeUtilities.WindowColorGradient1, roundedCornerRadius, ThemeUtilities.OutlineColor1);

            foreach (var app in videoApps)
            {
                var demoAppControl = new DemoAppControl(mainActivity);
                demoAppControl.Initialize(app, true);
                videoIntroductionSection.AddView(demoAppControl);
            }
        }

        public async Task UpdateWindowInputAsync(object input)
        {
            //Do Nothing By design

            await Task.Delay(0);
        }

        private void HelpView_Click(object sender, EventArgs e)
        {
            //Outside click on the help control minimize it
            MainActivity.UpdateDynamicViewsVisibility(null, out var _, false);
            // Runs after the dynamic-view update, so this window is brought forward last.
            MainActivity.WindowsManagerBase.BringWindowToFront(Shell);
        }

        /// <summary>
        /// Walks every element of the HelpDataXml resource and makes one HelpData for each "faq"
        /// element, skipping all other elements.
        /// </summary>
        private List<HelpData> ParseHelpDataXml()
        {
            int file = Resource.Xml.HelpDataXml;
            List<HelpData> helpDataItems = new List<HelpData>();

            using (XmlReader parser = Context.Resources.GetXml(file))
            {
                parser.MoveToContent();
                while (parser.Read())
                {
                    if (parser.NodeType == XmlNodeType.Element)
                    {
                        if (parser.Name == "faq")
                        {
                            var helpData = new HelpData();

                            // Attribute names are matched by case-insensitive substring, so
                            // "question" and "faqQuestion" both fill Question. A name containing
                            // both words goes to Question because it is tested first. An entry
                            // without matching attributes is still added, with null text.
                            for (int i = 0; i < parser.AttributeCount; i++)
                            {
                                parser.MoveToAttribute(i);
                                if (parser.Name.Contains(nameof(helpData.Question), StringComparison.OrdinalIgnoreCase))
                                {
                                    helpData.Question = parser.Value;
                                }
                                else if (parser.Name.Contains(nameof(helpData.Answer), StringComparison.OrdinalIgnoreCase))
                                {
                                    helpData.Answer = parser.Value;
                                }
                            }

                            helpDataItems.Add(helpData);
                        }
                    }
                }
            }

            return helpDataItems;
        }

        /// <summary>
        /// Creates one ExpandableControl whose button shows the question and whose body is a
        /// TextView holding the answer, then appends it to the container.
        /// </summary>
        private void InflateQuerySection(LinearLayout container, HelpData helpData)
        {
            // The bottom margin spaces consecutive entries one control margin apart.
            var buttonLayoutParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
            {
                BottomMargin = MainActivity.DeviceConstants.ControlMargin
            };

            var expandableControl = new ExpandableControl(Context)
            {
                LayoutParameters = buttonLayoutParams,
                ButtonText = helpData.Question,
                TextSize = MainActivity.DeviceConstants.TextSize
            };

            expandableControl.SetBackgroundResource(Resource.Drawable.bottom_rounded_corner_background_desktop);
            int margin = MainActivity.DeviceConstants.ControlMargin;
            expandableControl.SetPaddingRelative(margin, margin, margin, margin);

            container.AddView(expandableControl);

            var textView = new TextView(Context)
            {
                Text = helpData.Answer,
                TextSize = MainActivity.DeviceConstants.SmallTextSize,
                TextAlignment = TextAlignment.ViewStart
            };

            textView.SetTextColor(ThemeUtilities.MyDullTextColor);
            textView.SetPaddingRelative(margin, margin, margin, margin);
            expandableControl.SetRoundedViewColorAndRadius(ThemeUtilities.WindowColorGradient1, roundedCornerRadius, ThemeUtilities.OutlineColor1);
            expandableControl.AddView(textView);
            // Entries start collapsed, so only the questions show until the user expands one.
            expandableControl.Expand = false;
        }

        void IWindow.OnMoveBackOrMinimizeShell()
        {
        }

        /// <summary>
        /// Closing the window disposes the view, and Dispose clears the children of its sections.
        /// </summary>
        public void OnViewClosed()
        {
            Dispose();
        }

        private class HelpData
        {
            public string Question { get; set; }
            public string Answer { get; set; }
        }

        protected override void Dispose(bool disposing)
        {
            // A repeated call returns at once; on the first call the base disposal runs whether or
            // not disposing is true.
            if (isDisposed)
                return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                introductionVideoSection.DisposeAndRemoveChildren();
                walkthroughVideoSection.DisposeAndRemoveChildren();
                versionReleaseVideoSection.DisposeAndRemoveChildren();
                expandableControlContainer.DisposeAndRemoveChildren();
                Log.Debug(TAG, "Disposed");
            }

            isDisposed = true;
            base.Dispose(disposing);
        }
    }
}

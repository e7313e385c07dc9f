/*
 * Provides the launcher's search panel, which combines three sources of results. Installed apps
 * are filtered locally as each character is typed. Web query suggestions are fetched on a
 * background worker after the typing pauses. Saved search-history entries are listed alongside
 * them. Extra buttons open the current query in external search engines, and arrow-key callbacks
 * from a resize dialog change the panel size and save it to settings. The shared searchQuery field
 * is the link between these parts: OnQueryTextChange writes it in URL-escaped form, and both the
 * suggestion worker and the search-engine buttons read it.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Adapters;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Boolean = System.Boolean;
using Color = Android.Graphics.Color;
using Exception = System.Exception;
using Math = System.Math;
using String = System.String;
using System.Net;
using System.IO;
using System.Linq;
using Uri = System.Uri;
using Android.Views;
using Java.Interop;

namespace Com.TalmeRex.Launcher.WinX.Views
{
/// <summary>
/// The panel registers itself as the SearchView's query listener and as the target of the resize
/// dialog, so the text callbacks and the arrow callbacks below all arrive on this instance.
/// </summary>
public class SearchViewLayout : DynamicViewLayoutBase, SearchView.IOnQueryTextListener, IResizableControl
{   
    private static readonly string TAG = "TalmeRexWinX_" + typeof(SearchViewLayout).Name;

    // Most history entries shown when suggestions are hidden and the query is empty.
    private const int MAX_NUM_SEARCH_SUGGESTION_PER_TYPE = 50;

    private LinearLayout extraSearchOptions;
    private LinearLayout querySuggestionsLayout;
    private LinearLayout verticalDivider;
    private LinearLayout querySuggestionsContainer;
    private ListView resultListView;
    
    /// <summary>
    /// Holds the list handed to the current adapter; OnQueryTextSubmit checks it to see whether any
    /// app matches before re-filtering.
    /// </summary>
    List<App> apps;

    /// <summary>
    /// Rebuilt by InitializeAdapter whenever the app set changes; the previous instance is disposed
    /// only after the list view points at the new one.
    /// </summary>
    private AppsFilterableAdapter filteredAdapter;
    private SearchView searchTextView;
    private Intent googleNowIntent;
    
    /// <summary>
    /// Runs OnQueryForSuggestionCallback after the delay requested in OnQueryTextChange; it is
    /// created at the end of Initialize, so a text change before that point would hit a null
    /// handler.
    /// </summary>
    private WeakHandler delayHandler;
    /// <summary>
    /// Time of the latest keystroke, compared in OnQueryForSuggestionCallback so that only a pause
    /// in typing triggers a network request.
    /// </summary>
    private System.DateTime queryChangeDateTime;
    private ResizeControl resizeControl;
    /// <summary>
    /// Both the dialog and its content are recreated on each press of the resize button and
    /// released in OnDialogDismiss.
    /// </summary>
    private TransparentDialogFragment dialogFrag;

    private CustomFontTextView resizeButton;
    private CustomFontTextView searchSettingsButton;
    private CustomFontTextView voiceSearchButton;
    private CustomFontTextView closeButton;

    private int minSearchViewSize;
    private int sizeChangeStep;
    /// <summary>
    /// Holds the query URL-escaped, or empty, as set in OnQueryTextChange; the suggestion worker
    /// and the search-engine buttons format it into URLs.
    /// </summary>
    private string searchQuery;

    public SearchViewLayout(Context context) : base(context) {
    }

    public SearchViewLayout(Context context, IAttributeSet attrs) : base(context, attrs) {
    }

    public SearchViewLayout(Context context, IAttributeSet attrs, Int32 defStyleAttr) : base(context, attrs, defStyleAttr) {
    }

    // To fix solution error: https://stackoverflow.com/questions/8801105/mono-for-android-why-peek-the-constructor-must-have-this-signature-or-be-regi/11292221#11292221
    protected SearchViewLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {
    }

    protected override void Initialize() {
        Log.Info(TAG, "Inside Initialize");

        // The base class must finish first, because the lookups and settings reads below rely on
        // MainActivityBase and the inflated child views.
        base.Initialize();

        verticalDivider = FindViewById<LinearLayout>(Resource.Id.verticalDivider);
        minSearchViewSize = MainActivityBase.DeviceConstants.MinSearchViewSize;
        sizeChangeStep = MainActivityBase.DeviceConstants.ResizeStep;

        querySuggestionsContainer = FindViewById<LinearLayout>(Resource.Id.querySuggestionsContainer);
        // Several of these events are raised off the UI thread; each handler ends in
        // InitializeAdapter, which switches to the UI thread itself. Dispose detaches the same
        // handlers.
        MainActivityBase.AppService.AppUnhiddenOnBackgroundThread += AppService_HiddenAppsStatusChanged;
        MainActivityBase.AppService.AppLabelChanged += AppService_HiddenAppsStatusChanged;
        MainActivityBase.AppService.AppsRemovedOrAddedAsync += AppService_AppsRemovedOrAddedAsync;
        MainActivityBase.AppService.AppUninstalledBackgroundThread += AppService_AppUninstalled;
        MainActivityBase.LauncherSettings.LauncherStyleChanged += LauncherSettings_AlignWin11AppTrayToStartSettingChanged;
        MainActivityBase.LauncherSettings.AlignWin11AppTrayToStartSettingChanged += LauncherSettings_AlignWin11AppTrayToStartSettingChanged;

        // Applies the current alignment once at startup, because the two events above only fire on
        // later changes.
        LauncherSettings_AlignWin11AppTrayToStartSettingChanged(null, null);
        
        // The search-engine buttons must be built before the adapter and listener setup, because
        // their styling pass in WinXSettingsChanged needs extraSearchOptions to be set.
        InitializeExtraSearchButtons();
        searchTextView = FindViewById<SearchView>(Resource.Id.searchEditText);

        // Close button
        closeButton = FindViewById<CustomFontTextView>(Resource.Id.closeButton);

        // Resize button
        resizeButton = FindViewById<CustomFontTextView>(Resource.Id.moveDotsButton);

        // Search settings button
        searchSettingsButton = FindViewById<CustomFontTextView>(Resource.Id.searchSettingsButton);
        
        BaseUtilities.ConfigureAsyncButtonHandlers(closeButton, CloseButton_Click);
        BaseUtilities.ConfigureAsyncButtonHandlers(resizeButton, OnResizeButtonClicked);
        BaseUtilities.ConfigureAsyncButtonHandlers(searchSettingsButton, SearchSettingsButton_Click);

        googleNowIntent = new Intent(Intent.ActionVoiceCommand);
        voiceSearchButton = FindViewById<CustomFontTextView>(Resource.Id.voiceSearchButton);

        // The voice button is hidden when no activity can handle the voice-command intent, so a
        // click can never start a missing activity.
        if (MainActivityBase.PermissionsManager.IsIntentCallableForDevice(googleNowIntent)) {
            BaseUtilities.ConfigureAsyncButtonHandlers(voiceSearchButton, OnVoiceSearchButtonClick);
        } else {
            voiceSearchButton.Visibility = ViewStates.Gone;
        }

        searchTextView.SetOnQueryTextListener(this);
        resultListView = FindViewById<ListView>(Resource.Id.resultView);
        querySuggestionsLayout = FindViewById<LinearLayout>(Resource.Id.querySuggestionsLayout);

        InitializeAdapter();

        // The disposed check matters because the delayed callback can fire after the view has been
        // torn down.
        Action delayCallbackAction = delegate {
            if (IsDisposed) {
                return;
            }

            OnQueryForSuggestionCallback();
        };

        delayHandler = new WeakHandler(delayCallbackAction);
    }

    private void SearchSettingsButton_Click(Object sender, System.EventArgs e) {
        try {
            // The window request needs a side of the desktop; the side is picked from the layout
            // direction, the left side unless the layout is right-to-left.
            var dummyAffiliation = MainActivityBase.DeviceConstants.IsRtl ? DesktopAffiliation.Right : DesktopAffiliation.Left;
            MainActivityBase.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize", dummyAffiliation, 18);
        }
        catch (System.Exception ex) {
            Log.Error(TAG, $"SearchSettingsButton_Click. Exception: {ex}");
        }
    }

    private void CloseButton_Click(System.Object sender, System.EventArgs e) {
        // Hides the dynamic views, this panel among them; the discarded out value is not needed
        // here.
        BaseUtilities.UpdateDynamicViewsVisibility(MainActivityBase, null, out _, show: false);
    }

    /// <summary>
    /// Builds one square text button per entry in the icon resource list, each wrapped in a
    /// margined LinearLayout. The button's Tag stores its index, which OnSearchButtonClick later
    /// uses to pick the matching URI format.
    /// </summary>
    public void InitializeExtraSearchButtons() {
        int buttonSize = MainActivityBase.DeviceConstants.ButtonSize;

        extraSearchOptions = FindViewById<LinearLayout>(Resource.Id.extraSearchOptions);

        string[] searchEngineDescriptions = null;
        try {
            // A missing description array is tolerated: the buttons are still created, just
            // without tooltips.
            searchEngineDescriptions = MainActivityBase.Resources.GetTextArray(Resource.Array.SearchEngineDescriptions);
        } catch { }

        // Despite its name, this variable holds the previous button in the loop, so each new
        // button becomes the previous one's forward-focus target and keyboard focus walks the row
        // in order.
        CustomFontTextView2 firstOption = null;
        var darkBgDrawable = MainActivityBase.GetDrawable(Resource.Drawable.launcher_bg_drawable);

        for (int i = 0; i < BaseConstants.SearchEngineIconResources.Length; i++) {
            ViewGroup.MarginLayoutParams lp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) {
                MarginEnd = MainActivityBase.DeviceConstants.ControlMargin,
            };

            LinearLayout layout = new(MainActivityBase) {
                LayoutParameters = lp,
                Background = darkBgDrawable
            };

            var searchOption = new CustomFontTextView2(MainActivityBase) {
                Id = View.GenerateViewId(),
                LayoutParameters = new LinearLayout.LayoutParams(buttonSize, buttonSize),
                Gravity = GravityFlags.Center,
                TextSize = MainActivityBase.DeviceConstants.LargeTextSize,
                Focusable = true
            };

            try {
                searchOption.Text = MainActivityBase.GetString(BaseConstants.SearchEngineIconResources[i]);
            } catch { }

            if (firstOption != null) {
                firstOption.NextFocusForwardId = searchOption.Id;
            }

            firstOption = searchOption;

            try {
                // Tooltips are set only while the description array has an entry for index i; for
                // example, with four icons and three descriptions, the fourth button gets none.
                if (searchEngineDescriptions != null && searchEngineDescriptions.Length > i) {
                    searchOption.TooltipText = searchEngineDescriptions[i];
                }
            } catch { }

            layout.AddView(searchOption);

            searchOption.Tag = i;
            BaseUtilities.ConfigureAsyncButtonHandlers(searchOption, OnSearchButtonClick);
            extraSearchOptions.AddView(layout);
        }

        // Applies the current theme colours and corner radii to the wrappers that were just added.
        WinXSettingsChanged(null, null);
    }

    public async void OnResizeButtonClicked(object sender, EventArgs e) {
        var button = (View)sender;

        await BaseUtilities.ShowPressEffectAsync(button);

        try {
            var dialogFragmentTag = $"SearchViewResize_fragment";

            // Releases any control left from a previous press before a new dialog is created.
            resizeControl?.Dispose();

            resizeControl = new ResizeControl(MainActivityBase);
            dialogFrag = new TransparentDialogFragment(resizeControl);

            // Initialize receives this panel, which makes it the receiver of the OnPress*Arrow and
            // OnResetSize calls below.
            resizeControl.Initialize(this);
            dialogFrag.Show(MainActivityBase.FragmentManager, dialogFragmentTag);
        } catch (Exception ex) {
            BaseUtilities.ShowToast(MainActivityBase, Resource.String.unexpected_error, ToastLength.Long);
            BaseUtilities.SendEmailForBenignException(MainActivityBase, ex, "Error during SearchViewResizeButtonClick");
        }
    }

    /// <summary>
    /// Every keystroke schedules this callback 500 ms later. A callback returns early while the
    /// latest keystroke is within the 450 ms threshold, so only the wait that follows the final
    /// keystroke goes on to start a network fetch.
    /// </summary>
    void OnQueryForSuggestionCallback() {
        if (BaseUtilities.IsTimeWithinThreshold(queryChangeDateTime, 450)) {
            return;
        }

        BackgroundWorker backgroundWorker = new();

        backgroundWorker.DoWork += BackgroundWorker_DoWork;
        backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        // The current escaped query is passed as the argument, so the worker uses the text as it
        // stood when it started rather than reading the field while the user keeps typing.
        backgroundWorker.RunWorkerAsync(searchQuery);
    }

    /// <summary>
    /// Runs after the worker finishes. It first rebuilds the history entries for the current box
    /// text, then appends any web suggestions, so history always comes before suggestions in the
    /// container.
    /// </summary>
    void BackgroundWorker_RunWorkerCompleted(System.Object sender, RunWorkerCompletedEventArgs e) {
        if (IsDisposed) {
            return;
        }

        RemoveExistingQuerySuggestionsClickHandlers();
        AddSearchHistoryTermsToSuggestionContainer(searchTextView.Query);

        // On error or cancellation, the history entries above remain and no suggestions are added.
        if (e.Cancelled || e.Error != null) {
            return;
        }

        try {
            XmlDocument xmlDocument = new();
            var resultPairs = e.Result as Tuple<String, String>;

            if (resultPairs == null) {
                return;
            }

            var requestedQuery = resultPairs.Item1;
            var responseString = resultPairs.Item2;
            bool foundOneResult = false;

            if (!String.IsNullOrEmpty(responseString)) {
                xmlDocument.LoadXml(responseString);

                // The response is read as XML in which each CompleteSuggestion child of the root
                // holds a suggestion element, and the suggestion text is in that element's data
                // attribute.
                foreach (XmlElement element in xmlDocument.DocumentElement.SelectNodes("CompleteSuggestion/suggestion")) {
                    string suggestedQuery = element.GetAttribute("data");

                    if (string.IsNullOrEmpty(suggestedQuery)) {
                        continue;
                    }

                    foundOneResult = true;
                    AddSuggestedQueryToSuggestionContainer(suggestedQuery, false);
                }
            }
            // The suggestions area is hidden only when no web suggestion was found and history is
            // also hidden; if either source may have content, the area stays visible.
            querySuggestionsLayout.Visibility = !foundOneResult && MainActivityBase.LauncherSettings.HideSearchHistory ? ViewStates.Gone : ViewStates.Visible;
            verticalDivider.Visibility = querySuggestionsLayout.Visibility;
        } catch { }
    }

    /// <summary>
    /// Adds one clickable row to the suggestions container. History rows and suggestion rows get
    /// different icon strings, and empty text adds nothing.
    /// </summary>
    void AddSuggestedQueryToSuggestionContainer(String suggestedQuery, Boolean searchHistory) {
        if (String.IsNullOrEmpty(suggestedQuery)) {
            return;
        }

        var shortcutIconResourceId = searchHistory ? Resource.String.search_history : Resource.String.search;
        KeyboardSettingControl searchQueryView = new(MainActivityBase) {
            Description = suggestedQuery,
            ShortcutIcon = MainActivityBase.GetString(shortcutIconResourceId)
        };

        querySuggestionsContainer.AddView(searchQueryView);

        // The layout parameters are read after AddView, because the container assigns them when
        // the child is added.
        var layoutParams = (ViewGroup.MarginLayoutParams)searchQueryView.LayoutParameters;
        int iconSize = MainActivityBase.DeviceConstants.MediumMargin;
        layoutParams.BottomMargin = iconSize;
        BaseUtilities.ConfigureAsyncButtonHandlers(searchQueryView, SearchQueryView_ClickAsync);
    }

    /// <summary>
    /// With an empty term, lists up to 50 history entries, newest first. With a term, lists only
    /// the entries that start with it, again newest first. Nothing is added when history is hidden
    /// or empty.
    /// </summary>
    void AddSearchHistoryTermsToSuggestionContainer(String currentSearchTerm=null) {
        if (MainActivityBase.LauncherSettings.HideSearchHistory) {
            return;
        }

        List<String> wholeSearchHistory = MainActivityBase.LauncherAgnosticSettings.SearchHistory;

        if (wholeSearchHistory == null || wholeSearchHistory.Count == 0) {
            return;
        }

        // Add up to last 50 searches
        if (string.IsNullOrEmpty(currentSearchTerm)) {
            // i counts the rows added while j walks backward from the newest entry; for example,
            // with 70 saved entries, indexes 69 down to 20 are shown and the loop stops at 50.
            for (int i = 0, j = wholeSearchHistory.Count - 1; j >=0; j--) {
                ++i;
                AddSuggestedQueryToSuggestionContainer(wholeSearchHistory[j], true);

                if (i >= MAX_NUM_SEARCH_SUGGESTION_PER_TYPE) {
                    break;
                }
            }

            return;
        }

        // Present matched ones in search history to user if current search query is not empty.

        List<String> matchedHistoryQueries = wholeSearchHistory.FindAll(t => t.StartsWith(currentSearchTerm));

        if (matchedHistoryQueries == null || matchedHistoryQueries.Count == 0) {
            return;
        }

        int k = 0;

        for (int j = matchedHistoryQueries.Count - 1; j >= 0; j--) {
            ++k;

            // If suggestions are hidden but search history is not, we should search and present much more.
            var maxNumSearchSuggestionPerType = MainActivityBase.LauncherSettings.HideSuggestions ? MAX_NUM_SEARCH_SUGGESTION_PER_TYPE : 5;
            AddSuggestedQueryToSuggestionContainer(matchedHistoryQueries[j], true);

            if (k >= maxNumSearchSuggestionPerType) {
                break;
            }
        }

    }

    /// <summary>
    /// Runs on a worker thread. It performs the request to Google's query-suggestion service only
    /// when the trimmed query is non-empty and suggestions are enabled; otherwise the response is
    /// left empty.
    /// </summary>
    private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
        var currentCultureName = MainActivityBase.CurrentCulture.Name;
        var currentSearchQuery = ((string)e.Argument).Trim();
        string responseString = string.Empty;

        if (!string.IsNullOrEmpty(currentSearchQuery) && !(MainActivityBase.LauncherSettings.HideSuggestions)) {
            string google_suggest_url =
                $"https://suggestqueries.google.com/complete/search?output=toolbar&hl={currentCultureName}&q={e.Argument}";

            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(new Uri(BaseUtilities.WebUrl(google_suggest_url)));
            request.ContentType = "application/json";
            request.Method = "GET";

            // GetResponse blocks until the server replies and throws on failure; the exception
            // surfaces as e.Error in the completion handler.
            using (WebResponse response = request.GetResponse()) {
                using (Stream stream = response.GetResponseStream()) {
                    using (StreamReader readStream = new(stream)) {
                        responseString = readStream.ReadToEnd();
                    }
                }
            }
        }
        // The completion handler expects this exact pair of trimmed query and raw response; any
        // other Result type makes it skip the suggestions.
        e.Result = new Tuple<string, string>(currentSearchQuery, responseString);
    }

    public async void SearchQueryView_ClickAsync(object sender, EventArgs e) {
        var button = (View)sender;

        await BaseUtilities.ShowPressEffectAsync(button);

        // Copies the row's text into the search box without submitting it.
        searchQuery = ((KeyboardSettingControl)button).Description;
        searchTextView.SetQuery(searchQuery, false);
    }

    public async void OnVoiceSearchButtonClick(object sender, EventArgs e) {
        var button = (View)sender;
        await BaseUtilities.ShowPressEffectAsync(button);
        
        MainActivityBase.TryStartActivity(googleNowIntent, Resource.String.startup_error_voice_command_not_present);
    }

    public async void OnSearchButtonClick(object sender, EventArgs e) {
        var button = (View)sender;
        await BaseUtilities.ShowPressEffectAsync(button);

        // The button's Tag holds its index from InitializeExtraSearchButtons, which selects the
        // URI format for that engine.
        string searchUriFormat = BaseConstants.searchEngineUriFormat[(int)button.Tag];

        // History stores the query text as typed, while the URL below uses the escaped
        // searchQuery.
        MainActivityBase.LauncherAgnosticSettings.AddToSearchHistory(searchTextView.Query);

        string uri = String.Format(searchUriFormat, searchQuery);
        await BaseUtilities.OpenBrowserAsync(MainActivityBase, uri, true);
    }

    /// <summary>
    /// In Windows 11 mode without start alignment, the panel is centred; in every other case it is
    /// aligned to the parent's start. The opposite rule is removed first so the two rules are never
    /// active together.
    /// </summary>
    private void LauncherSettings_AlignWin11AppTrayToStartSettingChanged(Object sender, System.EventArgs e) {
        var relativeLayout = (RelativeLayout.LayoutParams)LayoutParameters;

        if (MainActivityBase.LauncherSettings.IsWindows11Mode && !MainActivityBase.LauncherSettings.AlignWin11AppTrayToStart) {
            relativeLayout.RemoveRule(LayoutRules.AlignParentStart);
            relativeLayout.AddRule(LayoutRules.CenterHorizontal);
        }
        else {
            relativeLayout.RemoveRule(LayoutRules.CenterHorizontal);
            relativeLayout.AddRule(LayoutRules.AlignParentStart);
        }

        // The layout parameters are assigned back so the changed rules take effect.
        LayoutParameters = relativeLayout;
    }

    private void AppService_AppUninstalled(Object sender, AppPackageEventArgs e) {
        // Clean up app items in the search results
        InitializeAdapter();
    }

    private void AppService_HiddenAppsStatusChanged(Object sender, System.EventArgs e) {
        // A hard cleanup forces re-query of all apps in InitializeAdapter.
        InitializeAdapter();
    }

    async Task AppService_AppsRemovedOrAddedAsync(Object sender, System.EventArgs e) {
        // Completes synchronously; this only satisfies the async signature the event expects.
        await Task.Delay(0);
        InitializeAdapter();
    }

    /// <summary>
    /// Reloads the app list and swaps in a new adapter on the UI thread, so it is safe to call from
    /// background-thread events. Any exception is logged and the current adapter is kept.
    /// </summary>
    void InitializeAdapter() {
        MainActivityBase.RunOnUiThread(() => {
            try {
                apps = MainActivityBase.AppService.GetUnsecuredAppPackages();
                var oldAdapter = filteredAdapter;

                filteredAdapter = new AppsFilterableAdapter(MainActivityBase, Resource.Layout.app_layout, apps);

                resultListView.OnItemClickListener = filteredAdapter;
                resultListView.Adapter = filteredAdapter;

                DisposeAdapter(oldAdapter);
            }
            catch (System.Exception e) {
                Log.Error(TAG, $"Error at InitializeAdapter: {e}");
            }
        });
    }

    protected override int RecurringIntervalInMilliSeconds => 0;

    /// <summary>
    /// Runs only when the panel is visible. It clears the query unless KeepQueryText is set, shows
    /// the keyboard, and rebuilds the history rows for whatever text remains in the box.
    /// </summary>
    protected override async Task OneTimePopulationWorkAsync() {
        Log.Info(TAG, "Inside OneTimePopulationWorkAsync");

        if (Visibility != ViewStates.Visible) {
            return;
        }
        
        if (!MainActivityBase.LauncherSettings.KeepQueryText) {
            searchQuery = string.Empty;
            searchTextView.SetQuery(searchQuery, false);
        }

        BaseUtilities.ShowSoftKeyboard(MainActivityBase, searchTextView);
        // Old rows are removed before new ones are added, so entries do not pile up across
        // openings.
        RemoveExistingQuerySuggestionsClickHandlers();

        querySuggestionsLayout.Visibility = MainActivityBase.LauncherSettings.HideSearchHistory ? ViewStates.Gone : ViewStates.Visible;

        verticalDivider.Visibility = querySuggestionsLayout.Visibility;
        AddSearchHistoryTermsToSuggestionContainer(searchTextView.Query);

        await Task.Delay(0);
    }

    /// <summary>
    /// Does no recurring work and always reports false.
    /// </summary>
    protected override async Task<bool> RecurringPopulationWorkAsync() {
        await Task.Delay(0);
        return false;
    }

    public bool OnQueryTextChange(string newText) {
        try {
            if (IsDisposed) {
                return false;
            }

            // The local app filter runs on every keystroke, without waiting for the suggestion
            // delay.
            filteredAdapter.Filter.InvokeFilter(newText);

            if (!string.IsNullOrEmpty(newText)) {
                // The text is stored escaped because it is later placed into URLs; the
                // search-engine buttons appear only while there is text.
                searchQuery = Uri.EscapeDataString(newText);
                extraSearchOptions.Visibility = ViewStates.Visible;
            } else {
                searchQuery = string.Empty;
                extraSearchOptions.Visibility = ViewStates.Gone;
            }

            queryChangeDateTime = System.DateTime.Now;
            // Each change records its time and schedules the delayed callback; the time check in
            // the callback decides whether that particular scheduling proceeds.
            delayHandler.PostDelayed(500);
        }
        catch (System.Exception e) {
            Log.Error(TAG, $"Error at OnQueryTextChange: {e}");
        }

        // Returning false leaves the SearchView's default handling in place.
        return false;
    }

    public bool OnQueryTextSubmit(string query) {
        try {
            if (IsDisposed) {
                return false;
            }
            
            // The filter is re-applied only when at least one app matches the submitted text, so a
            // query that matches nothing leaves the current list as it is.
            if (apps.Any(app => BaseUtilities.SearchAppsFilterPredicate(app, query))) {
                filteredAdapter.Filter.InvokeFilter(query);
            }
        }
        catch {}

        return false;
    }

    /// <summary>
    /// Restyles the panel on theme or layout changes: size from settings, corner radii (zero in
    /// legacy Windows 10 mode), window and outline colours, and each search-engine wrapper. It
    /// returns early until the search-option buttons have been built.
    /// </summary>
    protected override void WinXSettingsChanged(Object sender, System.EventArgs e) {
        if (extraSearchOptions == null) {
            return;
        }

        // Reset alignment rules
        AdjustLayoutAlignmentRules(DynamicViewAlignment.BottomRight);
        base.WinXSettingsChanged(sender, e);

        LauncherSettings launcherSettings = MainActivityBase.LauncherSettings;
        ViewGroup.LayoutParams searchViewContainerParams = LayoutParameters;

        searchViewContainerParams.Height = launcherSettings.SearchViewHeight;
        searchViewContainerParams.Width = launcherSettings.SearchViewWidth;
        LayoutParameters = searchViewContainerParams;

        LinearLayout searchEditTextLayout = FindViewById<LinearLayout>(Resource.Id.searchEditTextLayout);

        int narrowRadius = launcherSettings.IsLegacyWindows10Mode ? 0 : MainActivityBase.DeviceConstants.NarrowRadius;
        int wideRadius = launcherSettings.IsLegacyWindows10Mode ? 0 : MainActivityBase.DeviceConstants.WideRadius;

        BaseUtilities.SetRoundedViewColorAndRadius(this, color: ThemeUtilities.WindowColor, radius: wideRadius, strokeColor: ThemeUtilities.OutlineColor1);

        verticalDivider.SetBackgroundColor(ThemeUtilities.OutlineColor1);

        // In dark mode without super-dark mode, the edit box and button wrappers are drawn without
        // a stroke colour; otherwise they use the outline colour.
        Color? layoutBackgroundColor = !(launcherSettings.IsSuperDarkModeActive) && launcherSettings.IsDarkMode ? null : ThemeUtilities.OutlineColor1;

        BaseUtilities.SetRoundedViewColorAndRadius(searchEditTextLayout, color: ThemeUtilities.WindowContentColor, radius: narrowRadius, strokeColor: layoutBackgroundColor);

        int numSearchOptionLayouts = extraSearchOptions.ChildCount;

        for (int i = 0; i < numSearchOptionLayouts; i++) {
            var searchOptionLayout = (ViewGroup)extraSearchOptions.GetChildAt(i);

            if (searchOptionLayout == null) {
                continue;
            }

            BaseUtilities.SetRoundedViewColorAndRadius(searchOptionLayout, ThemeUtilities.WindowColorGradient1, radius: narrowRadius, strokeColor: layoutBackgroundColor);
        }
    }
    
    public void OnDialogLaunch() {
    }

    /// <summary>
    /// Each release step has its own try block, so a failure while dismissing does not skip
    /// disposing the control.
    /// </summary>
    public void OnDialogDismiss() {
        try {
            dialogFrag?.Dismiss();
        } catch { }

        try{
            resizeControl?.Dispose();
        } catch { }
    }

    public void OnPressDownArrow() {
        try {
            var layoutParams = LayoutParameters;
            // Shrinks the height by one step but never below the minimum; for example, with height
            // 400, step 40 and minimum 380, the result is max(380, 360) = 380. The new size is
            // applied to the view and saved.
            int newMax = Math.Max(minSearchViewSize, MainActivityBase.LauncherSettings.SearchViewHeight - sizeChangeStep);

            layoutParams.Height = newMax;
            LayoutParameters = layoutParams;
            MainActivityBase.LauncherSettings.UpdateSearchViewHeight(newMax);
        }
        catch {}
    }

    public void OnPressRightArrow() {
        try {
            var layoutParams = LayoutParameters;
            // Grows the width by one step; only the minimum is enforced, so no upper limit is
            // applied here.
            int newMax = Math.Max(minSearchViewSize, MainActivityBase.LauncherSettings.SearchViewWidth + sizeChangeStep);

            layoutParams.Width = newMax;
            LayoutParameters = layoutParams;
            MainActivityBase.LauncherSettings.UpdateSearchViewWidth(newMax);
        }
        catch {}
    }

    public void OnPressLeftArrow() {
        try {
            var layoutParams = LayoutParameters;
            // Shrinks the width by one step, clamped to the minimum in the same way as the height.
            int newMax = Math.Max(minSearchViewSize, MainActivityBase.LauncherSettings.SearchViewWidth - sizeChangeStep);

            layoutParams.Width = newMax;
            LayoutParameters = layoutParams;
            MainActivityBase.LauncherSettings.UpdateSearchViewWidth(newMax);
        }
        catch {}
    }

    public void OnPressUpArrow() {
        try {
            var layoutParams = LayoutParameters;
            int newMax = Math.Max(minSearchViewSize, MainActivityBase.LauncherSettings.SearchViewHeight + sizeChangeStep);

            layoutParams.Height = newMax;
            LayoutParameters = layoutParams;
            MainActivityBase.LauncherSettings.UpdateSearchViewHeight(newMax);
        }
        catch {}
    }

    /// <summary>
    /// Restores both dimensions to the device defaults and saves them, bypassing the minimum clamp
    /// used by the arrow keys.
    /// </summary>
    public void OnResetSize() {
        try {
            ViewGroup.LayoutParams layoutParams = LayoutParameters;
            int defaultHeight = MainActivityBase.DeviceConstants.DefaultSearchViewHeight;

            layoutParams.Height = defaultHeight;

            int defaultWidth = MainActivityBase.DeviceConstants.DefaultSearchViewWidth;
            layoutParams.Width = defaultWidth;
            LayoutParameters = layoutParams;

            MainActivityBase.LauncherSettings.UpdateSearchViewHeight(defaultHeight);
            MainActivityBase.LauncherSettings.UpdateSearchViewWidth(defaultWidth);
        }
        catch {}
    }

    bool IResizableControl.SupportSmoothResize => true;
    bool IResizableControl.IsWidthChangeable => true;
    bool IResizableControl.SupportsResettingSize => true;

    protected override void Dispose(Boolean disposing) {
        if (IsDisposed) {
            return;
        }

        // Teardown runs in reverse of setup. Event handlers are detached first so no callback
        // reaches a half-disposed view. Then button handlers are removed and the buttons disposed,
        // and finally the list adapter is detached before it is disposed.
        if (disposing) {
            Log.Debug(TAG, "Disposing");

            // The handler is disposed and cleared first; a pending delayed callback also checks
            // IsDisposed before doing any work.
            delayHandler?.Dispose();
            delayHandler = null;

            MainActivityBase.AppService.AppUnhiddenOnBackgroundThread -= AppService_HiddenAppsStatusChanged;
            MainActivityBase.AppService.AppLabelChanged -= AppService_HiddenAppsStatusChanged;
            MainActivityBase.AppService.AppsRemovedOrAddedAsync -= AppService_AppsRemovedOrAddedAsync;
            MainActivityBase.AppService.AppUninstalledBackgroundThread -= AppService_AppUninstalled;
            MainActivityBase.LauncherSettings.AlignWin11AppTrayToStartSettingChanged -= LauncherSettings_AlignWin11AppTrayToStartSettingChanged;
            MainActivityBase.LauncherSettings.LauncherStyleChanged -= LauncherSettings_AlignWin11AppTrayToStartSettingChanged;

            BaseUtilities.RemoveButtonHandlers(closeButton, CloseButton_Click);
            BaseUtilities.RemoveButtonHandlers(searchSettingsButton, SearchSettingsButton_Click);
            BaseUtilities.RemoveButtonHandlers(resizeButton, OnResizeButtonClicked);
            BaseUtilities.RemoveButtonHandlers(voiceSearchButton, OnVoiceSearchButtonClick);

            resizeButton?.Dispose();
            voiceSearchButton?.Dispose();
            searchSettingsButton?.Dispose();
            closeButton?.Dispose();

            RemoveSearchButtonHandlers();
            RemoveExistingQuerySuggestionsClickHandlers();

            resizeControl?.Dispose();
            resultListView?.DisposeAndRemoveChildren(disposeContainer: false);
            resultListView.Adapter = null;
            resultListView.OnItemClickListener = null;

            DisposeAdapter(filteredAdapter);
            filteredAdapter = null;

            resultListView?.Dispose();
            searchTextView?.SetOnQueryTextListener(null);
            searchTextView?.Dispose();

            Log.Debug(TAG, "Disposed");
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Each wrapper in extraSearchOptions holds its search button as child 0, as built in
    /// InitializeExtraSearchButtons.
    /// </summary>
    private void RemoveSearchButtonHandlers(){
        int numSearchOptionLayouts = extraSearchOptions.ChildCount;

        for (int i = 0; i < numSearchOptionLayouts; i++) {
            LinearLayout searchOptionLayout = (LinearLayout)extraSearchOptions.GetChildAt(i);
            View searchButton = searchOptionLayout.GetChildAt(0);
            BaseUtilities.RemoveButtonHandlers(searchButton, OnSearchButtonClick);
            searchButton.Dispose();
        }
    }

    /// <summary>
    /// Detaches and disposes every suggestion row before clearing the container; callers run this
    /// before repopulating it.
    /// </summary>
    private void RemoveExistingQuerySuggestionsClickHandlers() {
        var count = querySuggestionsContainer.ChildCount;

        for (int i = 0; i < count; i++) {
            View control = querySuggestionsContainer.GetChildAt(i);
            BaseUtilities.RemoveButtonHandlers(control, SearchQueryView_ClickAsync);
            control.Dispose();
        }

        querySuggestionsContainer.RemoveAllViews();
    }

    /// <summary>
    /// A null adapter is ignored. Otherwise its items are cleared before it is disposed.
    /// </summary>
    static void DisposeAdapter(AppsFilterableAdapter adapter) {
        if (adapter == null) {
            return;
        }

        adapter.Clear();
        adapter.Dispose();
    }
}
}

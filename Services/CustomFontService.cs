/*
 * Resolves icon names to a glyph string and the icon font that draws it. Seven name-to-character
 * tables are held as fields. Initialize pairs each table with one font loaded from app resources,
 * putting both into two parallel lists at matching indexes. GetFontInfo walks the tables in list
 * order and returns the glyph plus the font at the same index. When nothing matches it hands the
 * input back with no font. Dispose releases the loaded fonts, so lookups belong between
 * construction (or Initialize) and disposal.
 */
using Android.Graphics;
using AndroidX.Core.Content.Resources;
using _Microsoft.Android.Resource.Designer;
using Android.Content;

namespace Com.TalmeRex.Launcher.WinX.Services;

public class CustomFontService : IDisposable
{
    /// <summary>
    /// Fonts loaded by Initialize; index i must hold the font for the table at index i of
    /// knownFontDictionaries, because GetFontInfo reads both lists with the same index. Emptied by
    /// Dispose.
    /// </summary>
    private List<Typeface> knownTypeFaces;
    /// <summary>
    /// Lookup tables in search order. A name present in two tables resolves through whichever comes
    /// first, and the order must match knownTypeFaces entry for entry.
    /// </summary>
    private List<Dictionary<string, string>> knownFontDictionaries;
    /// <summary>
    /// Set by the first Dispose call so that later calls do nothing.
    /// </summary>
    private bool disposedValue;

    /// <summary>
    /// Each table maps an icon name to a one-character string holding that glyph's code point in
    /// its font. This one is paired with the customFonts font at index 5. Keys are matched exactly
    /// and case-sensitively by the default comparer, so callers must spell names as written here.
    /// </summary>
    private readonly Dictionary<string, string> customIcons = new()
    {
        { "custom_start_button", "\uE009" },
        { "custom_ftp", "\uE00A" }
    };

    /// <summary>
    /// Drawn with the iconifyEntypo font, index 2 in both lists.
    /// </summary>
    private readonly Dictionary<string, string> entypoIcons = new()
    {
        { "entypo_align_left", "\uE716" },
        { "entypo_align_bottom", "\uE717" },
        { "entypo_align_right", "\uE719" },
        { "entypo_align_top", "\uE718" }
    };

    /// <summary>
    /// Paired with iconifyFontawesome, index 3 in both lists.
    /// </summary>
    private readonly Dictionary<string, string> fontAwesomeIcons = new()
    {
        { "fa_facebook", "\uF09A" },
        { "fa_youtube", "\uF167" },
        { "fa_amazon", "\uF270" },
        { "fa_share", "\uF064" },
        { "fa_rocket", "\uF135" }
    };

    /// <summary>
    /// Paired with iconifyIonicons, index 4 in both lists.
    /// </summary>
    private readonly Dictionary<string, string> ionIcons = new()
    {
        { "ion_social_reddit_outline", "\uF23A" },
        { "ion_social_twitter_outline", "\uF242" }
    };

    /// <summary>
    /// Paired with simplelineicons, the last entry (index 6) in both lists.
    /// </summary>
    private readonly Dictionary<string, string> simpleLineIcons = new()
    {
        { "simple_line_icon_trophy", "\uE006" },
        { "simple_line_icon_medal", "\uE028" }
    };

    /// <summary>
    /// Paired with iconifyMaterialCommunity at index 1, so it is searched right after the fluent
    /// table.
    /// </summary>
    private readonly Dictionary<string, string> materialCommunityIcons = new()
    {
        { "mdi_screen_rotation_lock", "\uF4DE" },
        { "mdi_screen_rotation", "\uF4DD" },
        { "mdi_arrow_top_left", "\uF14A" },
        { "mdi_arrow_bottom_left", "\uF137" },
        { "mdi_arrow_bottom_right", "\uF138" },
        { "mdi_arrow_top_right", "\uF14B" },
        { "mdi_arrow_collapse", "\uF139" },
        { "mdi_google", "\uF357" },
        { "mdi_bing", "\uF189" },
        { "mdi_google_play", "\uF364" },
        { "mdi_onedrive", "\uF453" },
        { "mdi_nfc", "\uF426" },
        { "mdi_file_word", "\uF2E2" },
        { "mdi_file_excel", "\uF2D4" },
        { "mdi_file_powerpoint", "\uF2DE" }
    };

    /// <summary>
    /// Searched first (index 0) and paired with fluentSystemIconsRegular. Names keep their size
    /// suffix (20, 24 or 28), so one symbol at another size is a separate key. A lookup for a size
    /// not listed here falls through the other tables and comes back unmatched.
    /// </summary>
    private readonly Dictionary<string, string> fluentSystemRegularIcons = new()
    {
        { "ic_fluent_alert_snooze_24_regular", "\uf11d"},
        { "ic_fluent_speaker_mute_24_regular", "\ue629" },
        { "ic_fluent_phone_vibrate_24_regular", "\uf5fa" },
        { "ic_fluent_people_24_regular", "\uF5A9" },
        { "ic_fluent_search_24_regular", "\uF690" },
        { "ic_fluent_wifi_1_24_regular", "\uF8AD" },
        { "ic_fluent_wifi_2_24_regular", "\uF8AF" },
        { "ic_fluent_wifi_3_24_regular", "\uF8B1" },
        { "ic_fluent_wifi_4_24_regular", "\uF8B3" },
        { "ic_fluent_wifi_warning_20_regular", "\ue649" },
        { "ic_fluent_bluetooth_24_regular", "\uf1df" },
        { "ic_fluent_cellular_data_1_24_regular", "\uf272" },
        { "ic_fluent_battery_full_24_regular", "\uf1d2" },
        { "ic_fluent_chevron_up_24_regular", "\uF2B7" },
        { "ic_fluent_comment_24_regular", "\uf300" },
        { "ic_fluent_call_24_regular", "\ueb18" },
        { "ic_fluent_call_inbound_24_regular", "\uf24c" },
        { "ic_fluent_cellular_data_2_24_regular", "\uf274" },
        { "ic_fluent_cellular_data_3_24_regular", "\uf276" },
        { "ic_fluent_cellular_data_4_24_regular", "\uf278" },
        { "ic_fluent_cellular_data_5_24_regular", "\uf27a" },
        { "ic_fluent_battery_charge_24_regular", "\uf1d0" },
        { "ic_fluent_battery_warning_24_regular", "\uf1d5" },
        { "ic_fluent_battery_1_24_regular", "\uf1be" },
        { "ic_fluent_battery_2_24_regular", "\uf1c0" },
        { "ic_fluent_battery_3_24_regular", "\uf1c2" },
        { "ic_fluent_battery_4_24_regular", "\uf1c4" },
        { "ic_fluent_battery_5_24_regular", "\uf1c6" },
        { "ic_fluent_battery_6_24_regular", "\uf1c8" },
        { "ic_fluent_battery_7_24_regular", "\uf1ca" },
        { "ic_fluent_battery_8_24_regular", "\uf1cc" },
        { "ic_fluent_battery_9_24_regular", "\uf1ce" },
        { "ic_fluent_cellular_data_cellular_off_24_regular", "\ueb64" },
        { "ic_fluent_power_24_regular", "\uf60f" },
        { "ic_fluent_navigation_24_regular", "\uf561" },
        { "ic_fluent_info_24_regular", "\uf4a4" },
        { "ic_fluent_options_24_regular", "\uf588" },
        { "ic_fluent_settings_24_regular", "\uF6AA" },
        { "ic_fluent_image_28_regular", "\uF48A" },
        { "ic_fluent_payment_24_regular", "\uf5a5" },
        { "ic_fluent_resize_large_24_regular", "\ue8cd" },
        { "ic_fluent_resize_small_24_regular", "\ue8d0" },
        { "ic_fluent_arrow_download_24_regular", "\uF151" },
        { "ic_fluent_gesture_24_regular", "\uF452" },
        { "ic_fluent_double_swipe_up_24_regular", "\uF3BB" },
        { "ic_fluent_tap_single_24_regular", "\uF77F" },
        { "ic_fluent_tap_double_24_regular", "\uF77E" },
        { "ic_fluent_save_24_regular", "\uf680" },
        { "ic_fluent_save_sync_20_regular", "\ue680" },
        { "ic_fluent_eraser_24_regular", "\ue9ba" },
        { "ic_fluent_cloud_download_24_regular", "\uF2E9" },
        { "ic_fluent_wand_24_regular", "\ue8b1" },
        { "ic_fluent_color_24_regular", "\uF2F6" },
        { "ic_fluent_center_horizontal_24_regular", "\ueb26" },
        { "ic_fluent_color_fill_24_regular", "\uF2FA" },
        { "ic_fluent_calendar_day_24_regular", "\uF223" },
        { "ic_fluent_color_background_24_regular", "\uF2F8" },
        { "ic_fluent_wallpaper_24_regular", "\uF867" },
        { "ic_fluent_view_desktop_24_regular", "\uF85C" },
        { "ic_fluent_desktop_24_regular", "\uF35A" },
        { "ic_fluent_office_apps_24_regular", "\uF57F" },
        { "ic_fluent_keyboard_24_regular", "\uF4B9" },
        { "ic_fluent_phone_update_24_regular", "\uf5f8" },
        { "ic_fluent_launcher_settings_24_regular", "\uF4CA" },
        { "ic_fluent_document_24_regular", "\uF379" },
        { "ic_fluent_folder_add_24_regular", "\uF41D" },
        { "ic_fluent_folder_open_24_regular", "\uF42F" },
        { "ic_fluent_folder_24_regular", "\uF419" },
        { "ic_fluent_book_information_24_regular", "\ue569" },
        { "ic_fluent_arrow_sync_24_regular", "\uF191" },
        { "ic_fluent_cut_24_regular", "\uF33B" },
        { "ic_fluent_document_copy_24_regular", "\uF381" },
        { "ic_fluent_arrow_move_24_regular", "\uF169" },
        { "ic_fluent_clipboard_paste_24_regular", "\uF2D6" },
        { "ic_fluent_folder_zip_24_regular", "\uF436" },
        { "ic_fluent_add_circle_24_regular", "\uF10D" },
        { "ic_fluent_block_24_regular", "\uF1DD" },
        { "ic_fluent_rename_24_regular", "\uF66A" },
        { "ic_fluent_uninstall_app_24_regular", "\uF838" },
        { "ic_fluent_search_square_24_regular", "\uF694" },
        { "ic_fluent_arrow_undo_24_regular", "\uF19A" },
        { "ic_fluent_location_live_24_regular", "\uF4FC" },
        { "ic_fluent_delete_dismiss_24_regular", "\ueb75" },
        { "ic_fluent_share_24_regular", "\uF6B0" },
        { "ic_fluent_delete_24_regular", "\uF34D" },
        { "ic_fluent_alert_on_24_regular", "\uF11B" },
        { "ic_fluent_alert_off_24_regular", "\uF119" },
        { "ic_fluent_alert_24_regular", "\uF115" },
        { "ic_fluent_chevron_down_24_regular", "\uF2A4" },
        { "ic_fluent_chevron_left_24_regular", "\uF2AB" },
        { "ic_fluent_chevron_right_24_regular", "\uF2B1" },
        { "ic_fluent_developer_board_24_regular", "\uF35C" },
        { "ic_fluent_usb_stick_24_regular", "\uF840" },
        { "ic_fluent_storage_24_regular", "\uF72C" },
        { "ic_fluent_dialpad_24_regular", "\uF35F" },
        { "ic_fluent_lock_closed_24_regular", "\uec03" },
        { "ic_fluent_lock_open_24_regular", "\uec04" },
        { "ic_fluent_phone_laptop_24_regular", "\uf5eb" },
        { "ic_fluent_location_24_regular", "\uF4F9" },
        { "ic_fluent_apps_24_regular", "\uf134" },
        { "ic_fluent_flashlight_off_24_regular", "\uf417" },
        { "ic_fluent_flashlight_24_regular", "\uf416" },
        { "ic_fluent_local_language_24_regular", "\uF4F4" },
        { "ic_fluent_airplane_24_regular", "\uF110" },
        { "ic_fluent_weather_sunny_24_regular", "\uF8A2" },
        { "ic_fluent_speaker_1_24_regular", "\uF6FB" },
        { "ic_fluent_speaker_2_24_regular", "\ueb2f" },
        { "ic_fluent_music_note_2_24_regular", "\ueb24" },
        { "ic_fluent_video_clip_24_regular", "\uF850" },
        { "ic_fluent_drag_24_regular", "\uF3C1" },
        { "ic_fluent_dismiss_24_regular", "\uF36A" },
        { "ic_fluent_arrow_left_24_regular", "\uF15C" },
        { "ic_fluent_arrow_right_24_regular", "\uF182" },
        { "ic_fluent_arrow_up_24_regular", "\uF19C" },
        { "ic_fluent_arrow_down_24_regular", "\uF149" },
        { "ic_fluent_home_24_regular", "\uF481" },
        { "ic_fluent_pin_24_regular", "\uF602" },
        { "ic_fluent_folder_arrow_up_24_regular", "\ue64a" },
        { "ic_fluent_tab_prohibited_24_regular", "\ue950" },
        { "ic_fluent_tab_add_24_regular", "\ueb30" },
        { "ic_fluent_eye_hide_24_regular", "\uF3F8" },
        { "ic_fluent_eye_show_24_regular", "\uF3FC" },
        { "ic_fluent_pin_off_24_regular", "\uF604" },
        { "ic_fluent_arrow_maximize_24_regular", "\uF160" },
        { "ic_fluent_arrow_minimize_24_regular", "\uF166" },
        { "ic_fluent_person_24_regular", "\uF5BE" },
        { "ic_fluent_globe_24_regular", "\uF45B" },
        { "ic_fluent_mail_24_regular", "\uF507" },
        { "ic_fluent_question_circle_24_regular", "\uF63E" },
        { "ic_fluent_comment_note_24_regular", "\ue678" },
        { "ic_fluent_select_all_on_24_regular", "\ueb32" },
        { "ic_fluent_select_all_off_24_regular", "\uF696" },
        { "ic_fluent_leaf_one_24_regular", "\ue775" },
        { "ic_fluent_fingerprint_24_regular", "\uF409" },
        { "ic_fluent_checkmark_circle_24_regular", "\uF299" },
        { "ic_fluent_document_one_page_24_regular", "\uF39A" },
        { "ic_fluent_border_24_regular", "\uf41f" },
        { "ic_fluent_border_bottom_thick_24_regular","\uf1c7"},
        { "ic_fluent_app_title_24_regular", "\uF12B" },
        { "ic_fluent_apps_list_24_regular", "\uF138" },
        { "ic_fluent_document_footer_24_regular", "\uF38D" },
        { "ic_fluent_document_header_24_regular", "\uF38F" },
        { "ic_fluent_data_waterfall_24_regular", "\uF34A" },
        { "ic_fluent_content_settings_24_regular", "\uF325" },
        { "ic_fluent_window_20_regular", "\uf8b5" },
        { "ic_fluent_window_multiple_20_regular", "\uf8bc" },
        { "ic_fluent_window_new_24_regular", "\ufb1c"},
        { "ic_fluent_history_24_regular", "\uf47f"},
        { "ic_fluent_people_settings_20_regular", "\uf5b6"},
        { "ic_fluent_open_24_regular", "\uf583"},
        { "ic_fluent_mic_on_24_regular", "\uf545"},
        { "ic_fluent_circle_small_24_regular", "\uf2c0"},
        { "ic_fluent_document_header_remove_24_regular", "\uf392"},
        { "ic_fluent_blur_24_regular", "\uf8fb"},
        { "ic_fluent_warning_24_regular", "\uf86a"},
        { "ic_fluent_calendar_today_24_regular", "\uf23d"},
        { "ic_fluent_clock_24_regular", "\uf2de"},
        { "ic_fluent_calendar_week_start_24_regular", "\uf241"},
        { "ic_fluent_calendar_ltr_24_regular", "\ued1e"},
        { "ic_fluent_calendar_settings_20_regular", "\uf235" },
        { "ic_fluent_calendar_week_numbers_24_regular", "\uf23f"},
        { "ic_fluent_swipe_right_24_regular", "\uf73d"},
        { "ic_fluent_calendar_add_24_regular", "\uf212"},
        { "ic_fluent_premium_24_regular", "\uf614"},
        { "ic_fluent_calendar_agenda_24_regular", "\uf214"},
        { "ic_fluent_tab_desktop_20_regular", "\uF747" },
        { "ic_fluent_border_bottom_double_24_regular", "\ue9ae" },
        { "ic_fluent_phone_status_bar_24_regular", "\uf5f3" },
        { "ic_fluent_app_folder_24_regular", "\uF123" },
        { "ic_fluent_dark_theme_24_regular", "\uF33C"},
        { "ic_fluent_video_background_effect_24_regular", "\uF84F"},
        { "ic_fluent_lightbulb_24_regular", "\uF4D7"},
        { "ic_fluent_add_24_regular", "\uF10A"},
        { "ic_fluent_subtract_24_regular", "\ueb4b"},
        { "ic_fluent_checkmark_24_regular", "\uF295"},
        { "ic_fluent_new_24_regular", "\uF564"},
        { "ic_fluent_plug_disconnected_24_regular", "\uF60A"},
        { "ic_fluent_book_number_24_regular", "\uF1F3"},
        { "ic_fluent_sign_out_24_regular", "\uF6DA" },
        { "ic_fluent_document_landscape_data_24_regular", "\ue748" },
        { "ic_fluent_play_24_regular", "\uf606" },
        { "ic_fluent_pause_24_regular", "\uf5a2" },
        { "ic_fluent_rewind_24_regular", "\uf675" },
        { "ic_fluent_fast_forward_24_regular", "\uf3ff" },
        { "ic_fluent_shapes_24_regular", "\uf6ae" },
        { "ic_fluent_arrow_autofit_width_24_regular","\uf8ce" },
        { "ic_fluent_font_decrease_24_regular","\uf438" },
        { "ic_fluent_text_change_case_24_regular","\uf7b3" },
        { "ic_fluent_arrow_rotate_clockwise_24_regular","\uf186" },
        { "ic_fluent_caret_right_24_regular","\uf26a" },
        { "ic_fluent_caret_left_24_regular","\uf266" },
        { "ic_fluent_person_add_24_regular","\uf5c3" },
        { "ic_fluent_edit_24_regular","\uf3de" },
        { "ic_fluent_star_24_regular","\uf710" },
        { "ic_fluent_star_off_24_regular","\uf71b" },
        { "ic_fluent_star_line_horizontal_3_24_regular","\uf492" },
        { "ic_fluent_shield_dismiss_24_regular","\uf6c1" },
        { "ic_fluent_color_background_accent_24_regular","\ue9eb" },
        { "ic_fluent_arrow_enter_left_24_regular","\ue9a4" },
        { "ic_fluent_swipe_up_24_regular","\uf73e" },
        { "ic_fluent_swipe_down_24_regular","\uf73c" },
        { "ic_fluent_book_open_24_regular","\ue542" },
        { "ic_fluent_book_star_24_regular","\ue9d0" },
        { "ic_fluent_book_theta_24_regular","\ue9f2" },
        { "ic_fluent_book_question_mark_24_regular","\ue538" },
        { "ic_fluent_currency_dollar_euro_24_regular","\ueb34" },
        { "ic_fluent_handshake_24_regular","\uf470" },
        { "ic_fluent_grid_24_regular","\uf463" },
        { "ic_fluent_grid_kanban_20_regular","\ue7ea" },
        { "ic_fluent_arrow_sort_24_regular","\uf18b" },
        { "ic_fluent_view_desktop_mobile_24_regular","\uf85e" },
        { "ic_fluent_cloud_sync_24_regular","\ueb8b" },
        { "ic_fluent_image_edit_24_regular","\uf494" },
        { "ic_fluent_arrow_clockwise_24_regular","\uf13e" },
        { "ic_fluent_hd_24_regular","\ue95c" },
        { "ic_fluent_dual_screen_desktop_24_regular","\uf3cc" },
        { "ic_fluent_accessibility_24_regular","\uf104" },
        { "ic_fluent_convert_range_24_regular","\ue85a" },
        { "ic_fluent_timer_24_regular","\uf827" },
        { "ic_fluent_ink_stroke_24_regular","\ued73" },
        { "ic_fluent_full_screen_maximize_24_regular","\uf3d6" },
        { "ic_fluent_full_screen_minimize_24_regular","\uf3d7" },
        { "ic_fluent_person_circle_20_regular","\uf5b8" }
    };

    /// <summary>
    /// Loads the fonts right away, so an instance can serve GetFontInfo as soon as it is built.
    /// Field initializers have already filled the tables by the time Initialize runs.
    /// </summary>
    public CustomFontService(MainActivityBase mainActivity)
    {
        Initialize(mainActivity);
    }

    /// <summary>
    /// Builds the two parallel lists, loading each font from the activity's resources through
    /// ResourcesCompat.GetFont. Calling it again replaces both lists with newly loaded fonts.
    /// </summary>
    public void Initialize(MainActivityBase mainActivity)
    {
        // This order is the pairing contract. Moving a font without moving its table in the list
        // below would draw glyphs with the wrong font.
        knownTypeFaces =
        [
            ResourcesCompat.GetFont(mainActivity, Resource.Font.fluentSystemIconsRegular),
            ResourcesCompat.GetFont(mainActivity, Resource.Font.iconifyMaterialCommunity),
            ResourcesCompat.GetFont(mainActivity, Resource.Font.iconifyEntypo),
            ResourcesCompat.GetFont(mainActivity, Resource.Font.iconifyFontawesome),
            ResourcesCompat.GetFont(mainActivity, Resource.Font.iconifyIonicons),
            ResourcesCompat.GetFont(mainActivity, Resource.Font.customFonts),
            ResourcesCompat.GetFont(mainActivity, Resource.Font.simplelineicons)
        ];

        // Same order as knownTypeFaces above.
        knownFontDictionaries =
        [
            fluentSystemRegularIcons,
            materialCommunityIcons,
            entypoIcons,
            fontAwesomeIcons,
            ionIcons,
            customIcons,
            simpleLineIcons
        ];
    }

    public void GetFontInfo(string ttfName, out string unicodeName, out Typeface typeFace)
    {
        // Surrounding whitespace is dropped before the lookup, so " mdi_nfc " finds the same entry
        // as "mdi_nfc".
        ttfName = ttfName.Trim();
        // Defaults are set before any early return, so the caller gets the trimmed text back with
        // no font unless a table matches.
        unicodeName = ttfName;
        typeFace = null;

        // An all-whitespace name trims to empty and leaves here with an empty unicodeName.
        if (string.IsNullOrEmpty(ttfName))
            return;

        if (ttfName.Length <= 2)
            return;

        // Linear scan over the tables in list order. The loop index doubles as the font index,
        // which is why the two lists must stay aligned.
        for (var i = 0; i < knownFontDictionaries.Count; i++)
        {
            var icons = knownFontDictionaries[i];
            if (icons.TryGetValue(ttfName, out var unicode))
            {
                unicodeName = unicode;
                // Returns on the first hit, so later tables are never consulted for a name an
                // earlier table holds.
                typeFace = knownTypeFaces[i];
                return;
            }
        }
    }

    /// <summary>
    /// Follows the standard dispose pattern, doing managed cleanup only when called from Dispose().
    /// The tables stay intact but the font list ends empty, so lookups must not run after disposal.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                foreach (var typeFace in knownTypeFaces)
                {
                    // Each Typeface is a Java-backed object, and disposing it releases the managed
                    // wrapper's handle to the Java instance.
                    typeFace.Dispose();
                }
                knownTypeFaces.Clear();
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // Keeps the pattern complete for subclasses that add a finalizer.
        GC.SuppressFinalize(this);
    }
}

/*
 * Holds the launcher settings that are serialized to JSON and persisted through
 * LocalStorageServiceBase. GetInstance loads a stored instance and attaches the storage service,
 * and that must happen before any Update, Encrypt or Decrypt call, since each of them uses the
 * service. The FTP values are stored encrypted with the device identifier as the key and read back
 * decrypted through read-only properties. Each mutator changes a field, saves the whole object
 * and, for the profile and FTP values, raises a change event. Most mutators skip both the save and
 * the event when nothing changed.
 */
using Com.TalmeRex.Launcher.WinX.Services;
using Android.Graphics;
using Com.TalmeRex.Launcher.WinX.Utility;
using Encryption = Com.TalmeRex.Launcher.WinX.Utility.Encryption;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Com.TalmeRex.Launcher.WinX.Data.Settings;
public class LauncherAgnosticSettings
{
    [JsonPropertyAttribute("deviceFoldType")]
    public DeviceType DeviceFoldType { get; set; }
    [JsonPropertyAttribute("enableFrontScreenIndependence")]
    public bool EnableFrontScreenIndependence { get; set; }
    /// <summary>
    /// This property is private, but its JsonProperty attribute still makes Newtonsoft.Json include
    /// it, so only the encrypted text is serialized.
    /// </summary>
    [JsonPropertyAttribute("ftpHostName")]
    private string FtpHostNameEncrypted { get; set; }
    [JsonPropertyAttribute("ftpUsername")]
    private string FtpUsernameEncrypted { get; set; }
    [JsonPropertyAttribute("ftpPasswordEncrypted")]
    private string FtpPasswordEncrypted { get; set; }
    [JsonPropertyAttribute("userProfileName")]
    public string UserProfileName { get; set; }
    [JsonPropertyAttribute("latestNotificationId")]
    public int LatestNotificationId { get; set; }
    [JsonPropertyAttribute("launcherNotificationsLastFetchedDateTimeUtc")]
    public DateTime LauncherNotificationsLastFetchedDateTimeUtc { get; set; }
    [JsonPropertyAttribute("searchHistory")]
    public List<string> SearchHistory { get; set; }
    /// <summary>
    /// Base address of the Microsoft Graph API that OneDriveService calls; empty means the public
    /// Graph endpoint.
    /// </summary>
    [JsonPropertyAttribute("oneDriveGraphBaseUrl")]
    public string OneDriveGraphBaseUrl { get; set; }
    /// <summary>
    /// Set only by GetInstance, so instances taken from the DefaultSettings properties have no
    /// service until that happens.
    /// </summary>
    [JsonIgnore]
    private LocalStorageServiceBase localStorageService;

    [JsonPropertyAttribute("userProfileIcon")]
    [JsonConverter(typeof(BitmapJsonConverter))]
    public Bitmap UserProfileIcon { get; set; }
    /// <summary>
    /// Excluded from JSON by the attribute, even though its update method calls SaveSettings.
    /// </summary>
    [JsonIgnore]
    public DeviceFoldStatus DeviceFoldStatusSetting { get; set; }
    /// <summary>
    /// Each read decrypts again, and nothing is cached. An empty stored value reads as an empty
    /// string.
    /// </summary>
    [JsonIgnore]
    public string FtpHostName { get => Decrypt(FtpHostNameEncrypted); }
    [JsonIgnore]
    public string FtpUsername { get => Decrypt(FtpUsernameEncrypted); }
    [JsonIgnore]
    public string FtpPassword { get => Decrypt(FtpPasswordEncrypted); }
    [JsonIgnore]
    public bool IsFoldingDevice { get => DeviceFoldType != DeviceType.Flat; }

    /// <summary>
    /// Each get builds a new instance, so the edition variants below can change their copy without
    /// affecting one another.
    /// </summary>
    [JsonIgnore]
    public static LauncherAgnosticSettings DefaultSettings
    {
        get
        {
            return new LauncherAgnosticSettings()
            {
            };
        }
    }

    [JsonIgnore]
    public static LauncherAgnosticSettings DefaultSettingsForUltimateEdition
    {
        get
        {
            // The ultimate edition uses the plain defaults unchanged.
            var settings = DefaultSettings;

            return settings;
        }
    }

    [JsonIgnore]
    public static LauncherAgnosticSettings DefaultSettingsForFoldablesEdition
    {
        get
        {
            var settings = DefaultSettings;
            // The foldables edition differs from the defaults only by turning front screen
            // independence on.
            settings.EnableFrontScreenIndependence = true;

            return settings;
        }
    }

    public event EventHandler UserProfileNameChanged;
    public event EventHandler UserProfileIconChanged;
    public event EventHandler FtpServerDataChanged;

    public static LauncherAgnosticSettings GetInstance(LocalStorageServiceBase localStorageService)
    {
        // The service also attaches itself here, so every later save and decrypt goes through the
        // same storage.
        var launcherAgnosticSettings = localStorageService.LoadLauncherAgnosticSettings();

        launcherAgnosticSettings.localStorageService = localStorageService;

        return launcherAgnosticSettings;
    }

    /// <summary>
    /// A null or empty input returns an empty string without calling Encryption. Otherwise the key
    /// comes from the device identifier.
    /// </summary>
    public string Decrypt(string textString)
    {
        if (string.IsNullOrEmpty(textString))
        {
            return string.Empty;
        }

        return Encryption.DecryptString(textString, localStorageService.GetDeviceIdentifer());
    }

    private string Encrypt(string textString)
    {
        if (string.IsNullOrEmpty(textString))
        {
            return string.Empty;
        }

        return Encryption.EncryptString(textString, localStorageService.GetDeviceIdentifer());
    }

    /// <summary>
    /// The stored id can only grow. For example, with 5 stored, a call with 3 is ignored, while a
    /// call with 8 is stored and saved.
    /// </summary>
    public void UpdateLatestNotificationIdSetting(int latestNotificationId)
    {
        if (latestNotificationId > LatestNotificationId)
        {
            LatestNotificationId = latestNotificationId;
            localStorageService.SaveSettings(this);
        }
    }

    /// <summary>
    /// This setter always saves, even when the time is unchanged.
    /// </summary>
    public void UpdateLauncherNotificationsLastFetchedDateTimeUtcSetting(DateTime lastFetchedDateTimeUtc)
    {
        LauncherNotificationsLastFetchedDateTimeUtc = lastFetchedDateTimeUtc;
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// Compares the encrypted forms. On a change it saves first and then raises
    /// FtpServerDataChanged, so handlers read the value that was persisted. A null or empty input
    /// becomes an empty string, which clears the host.
    /// </summary>
    public void UpdateFtpHostNameSetting(string newSetting)
    {
        newSetting = Encrypt(newSetting);
        if (FtpHostNameEncrypted != newSetting)
        {
            FtpHostNameEncrypted = newSetting;
            localStorageService.SaveSettings(this);
            FtpServerDataChanged?.Invoke(this, new EventArgs());
        }
    }

    public void UpdateFtpUserNameSetting(string newSetting)
    {
        newSetting = Encrypt(newSetting);
        if (FtpUsernameEncrypted != newSetting)
        {
            FtpUsernameEncrypted = newSetting;
            localStorageService.SaveSettings(this);
            FtpServerDataChanged?.Invoke(this, new EventArgs());
        }
    }

    public void UpdateFtpPasswordSetting(string newSetting)
    {
        newSetting = Encrypt(newSetting);
        if (FtpPasswordEncrypted != newSetting)
        {
            FtpPasswordEncrypted = newSetting;
            localStorageService.SaveSettings(this);
            FtpServerDataChanged?.Invoke(this, new EventArgs());
        }
    }

    public void UpdateDeviceFoldTypeSetting(DeviceType newSetting)
    {
        if (DeviceFoldType != newSetting)
        {
            DeviceFoldType = newSetting;
            localStorageService.SaveSettings(this);
        }
    }

    /// <summary>
    /// The list keeps the oldest words first. Null or empty words are ignored, and a repeated word
    /// moves to the end.
    /// </summary>
    public void AddToSearchHistory(string searchWord)
    {
        if (string.IsNullOrEmpty(searchWord))
        {
            return;
        }

        if (SearchHistory == null)
        {
            SearchHistory = new List<string>();
        }

        // The size check runs before the add. For example, 301 entries drop to 276, and the new
        // word makes 277.
        if (SearchHistory.Count > 300)
        {
            SearchHistory.RemoveRange(0, 25);
        }

        searchWord = searchWord.Trim();

        // Remove followed by Add keeps a single copy of the word and puts it at the end as the
        // most recent.
        SearchHistory.Remove(searchWord);
        SearchHistory.Add(searchWord);
        localStorageService.SaveSettings(this);
    }

    /// <summary>
    /// With a word, it removes the first exact match, untrimmed; with none, it clears everything.
    /// It saves only when something changed and returns whether it did. A missing list returns
    /// false.
    /// </summary>
    public bool ClearSearchHistory(string searchWord = null)
    {
        bool result = false;
        if (SearchHistory != null) {
            if (!string.IsNullOrEmpty(searchWord))
            {
                result = SearchHistory.Remove(searchWord);
            }
            else
            {
                if (SearchHistory.Count > 0)
                {
                    SearchHistory.Clear();
                    result = true;
                }
            }

            if (result)
            {
                localStorageService.SaveSettings(this);
            }
        }
        
        return result;
    }

    public void UpdateDeviceFoldStatusSetting(DeviceFoldStatus newSetting)
    {
        if (DeviceFoldStatusSetting != newSetting)
        {
            DeviceFoldStatusSetting = newSetting;
            localStorageService.SaveSettings(this);
        }
    }

    public void UpdateEnableFrontScreenIndependenceSetting(bool newSetting)
    {
        if (EnableFrontScreenIndependence != newSetting)
        {
            EnableFrontScreenIndependence = newSetting;
            localStorageService.SaveSettings(this);
        }
    }

    public void UpdateUserProfileNameSetting(string newSetting)
    {
        if (UserProfileName != newSetting)
        {
            UserProfileName = newSetting;
            localStorageService.SaveSettings(this);
            UserProfileNameChanged?.Invoke(this, new EventArgs());
        }
    }

    /// <summary>
    /// This method has no equality check, so every call saves and raises UserProfileIconChanged.
    /// </summary>
    public void SetUserProfileIcon(Bitmap bitmap)
    {
        UserProfileIcon = bitmap;
        localStorageService.SaveSettings(this);
        UserProfileIconChanged?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Only disables front screen independence, which saves only if that setting was on.
    /// </summary>
    public void TurnOffPremiumFeatures()
    {
        UpdateEnableFrontScreenIndependenceSetting(false);
    }
}

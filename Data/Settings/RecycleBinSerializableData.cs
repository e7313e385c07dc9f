/*
 * Maps files moved to the recycle bin back to where they came from, and saves that map as JSON.
 * Entries are keyed by the bin file's name, the last path segment, and each stores the original
 * path, the UTC time it was recycled and the label. GetInstance attaches the storage service that
 * every save needs. Each change is saved at once. RecycleBinFillStateChanged fires when the map
 * goes from empty to non-empty, and when a removal or clear leaves it empty, so the icon can
 * switch between empty and full.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;
using AndroidAlertDialog = Android.App.AlertDialog;
using AndroidApplicationInfo = Android.Content.PM.ApplicationInfo;
using AndroidTextAlignment = Android.Views.TextAlignment;
using AndroidLinearLayout = Android.Widget.LinearLayout;
using AndroidTextView = Android.Widget.TextView;
using AndroidZoomControls = Android.Widget.ZoomControls;
using AndroidColorDrawable = Android.Graphics.Drawables.ColorDrawable;
using AndroidFont = Android.Graphics.Typeface;
using AndroidView = Android.Views.View;
using AndroidColor = Android.Graphics.Color;
using AndroidGravityFlags = Android.Views.GravityFlags;
using AndroidInputTypes = Android.Text.InputTypes;
using AndroidViewGroup = Android.Views.ViewGroup;
using Com.TalmeRex.Launcher.WinX.Services;
using Newtonsoft.Json;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Data.App;
using static System.Text.RegularExpressions.Regex;
using static Android.Text.TextUtils;
using Object = Java.Lang.Object;

namespace Com.TalmeRex.Launcher.WinX.Data.Settings
{
    public class RecycleBinSerializableData
    {
        /// <summary>
        /// A private field, but JsonProperty makes Json.NET save and load it under the
        /// "windowLocationDictionary" key.
        /// </summary>
        [JsonProperty("windowLocationDictionary")]
        private Dictionary<string, RecycleBinEntryData> RecycleBinMappingDictionary;
        [JsonIgnore]
        private LocalStorageServiceBase? localStorageService;
        [JsonIgnore]
        private MainActivityBase? mainActivity;
        public event EventHandler? RecycleBinFillStateChanged;

        /// <summary>
        /// Each access builds a new empty map with no storage service attached.
        /// </summary>
        [JsonIgnore]
        public static RecycleBinSerializableData DefaultData => new()
        {
            RecycleBinMappingDictionary = new()
        };

        /// <summary>
        /// Read on every access, so it follows the map's current state.
        /// </summary>
        [JsonIgnore]
        public int RecycleBinIconResource => IsRecycleBinEmpty ? Resource.Drawable.recyleBinEmpty : Resource.Drawable.recyleBinFull;



        [JsonIgnore]
        private bool IsRecycleBinEmpty => RecycleBinMappingDictionary.Count == 0;

        public static RecycleBinSerializableData GetInstance(MainActivityBase mainActivity, LocalStorageServiceBase localStorageService)
        {
            var instance = localStorageService.LoadRecycleBinMappingData();
            instance.localStorageService = localStorageService;
            instance.mainActivity = mainActivity;
            return instance;
        }

        public void ClearRecycleBinEntryData()
        {
            RecycleBinMappingDictionary.Clear();
            localStorageService.SaveRecycleBinMappingData(this);
            InvokeRecycleBinEmptiedEvent();
        }

        /// <summary>
        /// Only the file name is used, so "/x/bin/a.jpg" and "a.jpg" both look up "a.jpg". An
        /// unknown name returns an empty string.
        /// </summary>
        public string GetOriginalFilePath(string recylcebinPath)

        {
            var recyclerbinFileName = new Java.IO.File(recylcebinPath).Name;

            if (RecycleBinMappingDictionary.TryGetValue(recyclerbinFileName, out RecycleBinEntryData recycleBinEntryData))
            {
                return recycleBinEntryData.OriginalLocation;
            }

            return string.Empty;
        }

        /// <summary>
        /// Saves and checks for an empty map even when the name was not mapped, so the event fires
        /// whenever the bin ends up empty.
        /// </summary>
        public void RemoveRecyclingMap(string recycleBinLabel)
        {
            if (string.IsNullOrEmpty(recycleBinLabel))
            {
                return;
            }

            var recyclerbinFileName = new Java.IO.File(recycleBinLabel).Name;

            if (RecycleBinMappingDictionary.ContainsKey(recyclerbinFileName))
            {
                RecycleBinMappingDictionary.Remove(recyclerbinFileName);
            }

            localStorageService.SaveRecycleBinMappingData(this);

            InvokeRecycleBinEmptiedEvent();
        }

        private void InvokeRecycleBinEmptiedEvent()
        {
            // Fires only when the map is empty, so a removal that leaves entries raises nothing,
            // while a clear always fires.
            if (RecycleBinMappingDictionary == null || RecycleBinMappingDictionary.Count == 0)
            {
                RecycleBinFillStateChanged?.Invoke(this, new EventArgs());
            }
        }

        private void InvokeRecycleBinFilledEvent()
        {
            RecycleBinFillStateChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Re-adding an existing name replaces its entry and recycle time. The filled event fires
        /// only when this is the first entry.
        /// </summary>
        public void SaveRecyclingMap(string recycleBinLabel, string originalPath)
        {
            if (string.IsNullOrEmpty(recycleBinLabel) || string.IsNullOrEmpty(originalPath))
            {
                return;
            }

            var recyclerbinFileName = new Java.IO.File(recycleBinLabel).Name;

            var recycleBinEntryData = new RecycleBinEntryData()
            {
                OriginalLocation = originalPath,
                RecycledDateTimeUtc = DateTime.UtcNow,
                RecycleBinLabel = recyclerbinFileName
            };

            // Taken before the insert, so 0 here means the bin was empty before this call.
            int beforeRecyclingMapCount = RecycleBinMappingDictionary.Count;

            if (!RecycleBinMappingDictionary.TryAdd(recyclerbinFileName, recycleBinEntryData))
            {
                RecycleBinMappingDictionary[recyclerbinFileName] = recycleBinEntryData;
            }

            localStorageService.SaveRecycleBinMappingData(this);

            if (beforeRecyclingMapCount == 0)
            {
                InvokeRecycleBinFilledEvent();
            }
        }

        /// <summary>
        /// Returns the labels of entries older than the threshold. DateTime comparison ignores
        /// Kind, so the threshold is compared as if it were UTC. The query is deferred and reads
        /// the live dictionary only when enumerated; changing the map during that enumeration makes
        /// the enumerator throw.
        /// </summary>
        public IEnumerable<string> GetOldEntriesBeyondGivenDateTime(DateTime thresholdDateTime)
        {
            var recycleBinLocationList = RecycleBinMappingDictionary.Values.Where(r => r.RecycledDateTimeUtc < thresholdDateTime).Select(t => t.RecycleBinLabel);
            return recycleBinLocationList;
        }
    }
}

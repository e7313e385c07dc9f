/*
 * Wraps the activity's AudioManager and Vibrator for the launcher's sound controls. Setting
 * RingerMode away from Normal first saves the notification, system and ring volumes into
 * LauncherSettings, and returning to Normal writes them back, so both changes must go through this
 * property for the save and restore to pair up. GetStream maps AudioType values to Android streams
 * for reading and setting volumes, and OnRingerSettingChanged raises RingerChanged.
 */
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Service.Notification;
using Android.Util;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using Stream = Android.Media.Stream;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class LauncherAudioService : IDisposable
    {
        #region Public Properties

        public event EventHandler RingerChanged;
        #endregion

        #region Private Field
        private MainActivityBase mainActivity;
        /// <summary>
        /// Both system services are fetched once in the constructor and disposed in Dispose.
        /// </summary>
        private readonly AudioManager audioMgr;
        private readonly Vibrator vibratorService;
        private bool disposedValue;
        #endregion
        
        public LauncherAudioService(MainActivityBase mainActivity)
        {
            this.mainActivity = mainActivity;
            audioMgr = (AudioManager)this.mainActivity.GetSystemService(Context.AudioService);
            vibratorService = (Vibrator)this.mainActivity.GetSystemService(Context.VibratorService);
        }
        
        public void OnRingerSettingChanged()
        {
            RingerChanged?.Invoke(this, new EventArgs());
        }

        public bool IsVibrationSupported => vibratorService.HasVibrator;

        public List<AudioType> GetAudioTypes()
        {
            bool isTelephonyAvailable = mainActivity.PermissionsManager.IsTelephonyFeatureAvailable();

            var audioTypeValues = System.Enum.GetValues(typeof(AudioType));
            List<AudioType> validTypes = new List<AudioType>();
            foreach (var item in audioTypeValues)
            {
                AudioType audioType = (AudioType)item;
                // Without telephony, the enum's zero value and VoiceCall are left out. Otherwise
                // every AudioType value is returned, in enum order.
                if (!isTelephonyAvailable && (audioType == default || audioType == AudioType.VoiceCall))
                {
                    continue;
                }
                validTypes.Add(audioType);
            }

            return validTypes;
        }

        public RingerMode RingerMode
        {
            get => audioMgr.RingerMode;

            set
            {
                try
                {
                    // Volumes are saved only when leaving Normal. Normal to Vibrate saves them, a
                    // later Vibrate to Silent does not overwrite them, and Silent to Normal
                    // restores the values from that first save.
                    if (audioMgr.RingerMode == RingerMode.Normal && value != RingerMode.Normal)
                    {
                        SaveCurrentVolumes();
                    }
                    audioMgr.RingerMode = value;
                    if (value == RingerMode.Normal)
                    {
                        RestoreVolumes();
                    }
                }
                catch (Exception ex)
                {
                    // A failure is reported together with the requested mode, and the setter
                    // returns without rethrowing.
                    BaseUtilities.SendEmailForBenignException(mainActivity, ex, $"RingerMode={value}");
                }
            }
        }

        private void RestoreVolumes()
        {
            try
            {
                SetStreamVolume(AudioType.Notification, mainActivity.LauncherSettings.NotificationVolume);
                SetStreamVolume(AudioType.System, mainActivity.LauncherSettings.SystemVolume);
                SetStreamVolume(AudioType.Ringer, mainActivity.LauncherSettings.RingerVolume);
            }
            catch
            {
            }
        }

        private void SaveCurrentVolumes()
        {
            try
            {
                mainActivity.LauncherSettings.SetNotificationVolume(GetVolumeInformation(AudioType.Notification, out _));
                mainActivity.LauncherSettings.SetSystemVolume(GetVolumeInformation(AudioType.System, out _));
                mainActivity.LauncherSettings.SetRingerVolume(GetVolumeInformation(AudioType.Ringer, out _));
            }
            catch
            {
            }
        }

        public async Task MakeDeviceSilentAsync()
        {
            // Sets Silent four times, 300 ms apart, then raises RingerChanged once. Only the first
            // pass can save volumes, because later passes start from a mode that is already not
            // Normal unless the system switched it back.
            for (int i = 0; i < 4; i++)
            {
                RingerMode = RingerMode.Silent;
                await Task.Delay(300);
            }
            OnRingerSettingChanged();
        }

        public int GetVolumeInformation(AudioType audioType, out int maxVolume)
        {
            Stream stream = GetStream(audioType);
            // Both calls use the same stream, so maxVolume gives the scale for the returned
            // current volume.
            maxVolume = audioMgr.GetStreamMaxVolume(stream);
            return audioMgr.GetStreamVolume(stream);
        }

        public void SetStreamVolume(AudioType audioType, int volume)
        {
            Stream stream = GetStream(audioType);
            try
            {
                // PlaySound asks the system to play a feedback sound at the new level. Failures
                // are ignored.
                audioMgr.SetStreamVolume(stream, volume, VolumeNotificationFlags.PlaySound);
            }
            catch
            {
            }
        }

        private static Stream GetStream(AudioType audioType)
        {
            // Unmapped values fall back to the music stream, the same as Media.
            return audioType switch
            {
                AudioType.Media => Stream.Music,
                AudioType.Notification => Stream.Notification,
                AudioType.Ringer => Stream.Ring,
                AudioType.System => Stream.System,
                AudioType.VoiceCall => Stream.VoiceCall,
                _ => Stream.Music,
            };
        }

        #region IDisposable methods

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    RingerChanged = null;;
                    // The managers are Java-backed wrappers, so their handles are released here
                    // along with the event subscribers.
                    audioMgr?.Dispose();
                    vibratorService?.Dispose();
                    mainActivity = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

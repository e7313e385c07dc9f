// Stand-in of Mono.Android: Android.Media.AudioManager (and Stream, RingerMode, VolumeNotificationFlags).
// Stream volumes and the ringer mode are kept in memory for the process, seeded from device.json keys read:
// "audio": {"ring":5,"music":7,"notification":5,"system":5,"voiceCall":4,"alarm":6,"ringerMode":"normal"|"vibrate"|"silent",
//           "max": {"music":15,"ring":7,...}}
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Android.Media
{
    public enum Stream
    {
        VoiceCall = 0,
        System = 1,
        Ring = 2,
        Music = 3,
        Alarm = 4,
        Notification = 5,
    }

    public enum RingerMode
    {
        Silent = 0,
        Vibrate = 1,
        Normal = 2,
    }

    [Flags]
    public enum VolumeNotificationFlags
    {
        ShowUi = 1,
        AllowRingerModes = 2,
        PlaySound = 4,
        RemoveSoundAndVibrate = 8,
        Vibrate = 16,
    }

    public partial class AudioManager : Java.Lang.Object
    {
        static readonly object Sync = new object();
        static Dictionary<Stream, int> volumes, maxima;
        static RingerMode ringerMode;
        static string seededFolder;

        static readonly Dictionary<Stream, string> Keys = new Dictionary<Stream, string>
        {
            [Stream.VoiceCall] = "voiceCall",
            [Stream.System] = "system",
            [Stream.Ring] = "ring",
            [Stream.Music] = "music",
            [Stream.Alarm] = "alarm",
            [Stream.Notification] = "notification",
        };

        static readonly Dictionary<Stream, int> DefaultMaxima = new Dictionary<Stream, int>
        {
            [Stream.VoiceCall] = 5,
            [Stream.System] = 7,
            [Stream.Ring] = 7,
            [Stream.Music] = 15,
            [Stream.Alarm] = 7,
            [Stream.Notification] = 7,
        };

        /// <summary>Created by Context.GetSystemService(Context.AudioService); all instances share the device state.</summary>
        internal AudioManager()
        {
            Seed();
        }

        static int? Int(JsonNode node) => node is JsonValue v && v.TryGetValue(out int i) ? i : (int?)null;

        /// <summary>
        /// Changes made through the setters last only while Stub.Device.Folder stays the same: with
        /// another folder the next call re-reads device.json and drops them, whereas Android keeps
        /// stream volumes system-wide.
        /// </summary>
        static void Seed()
        {
            lock (Sync)
            {
                if (volumes != null && seededFolder == Stub.Device.Folder)
                    return;
                seededFolder = Stub.Device.Folder;
                volumes = new Dictionary<Stream, int>();
                maxima = new Dictionary<Stream, int>();
                foreach (var pair in Keys)
                {
                    int max = Int(Stub.Device.Setting("audio", "max", pair.Value)) ?? DefaultMaxima[pair.Key];
                    maxima[pair.Key] = max;
                    volumes[pair.Key] = Math.Clamp(Int(Stub.Device.Setting("audio", pair.Value)) ?? max / 2, 0, max);
                }
                string mode = Stub.Device.Setting("audio", "ringerMode")?.ToString();
                ringerMode = mode == null ? RingerMode.Normal : Enum.TryParse(mode, true, out RingerMode parsed) ? parsed : RingerMode.Normal;
            }
        }

        public RingerMode RingerMode
        {
            get { Seed(); lock (Sync) return ringerMode; }
            set { Seed(); lock (Sync) ringerMode = value; }
        }

        public int GetStreamVolume(Stream streamType)
        {
            Seed();
            lock (Sync)
            {
                // Out of Normal the ringer mutes the ring and notification streams; their levels are kept for Normal.
                if (ringerMode != RingerMode.Normal && (streamType == Stream.Ring || streamType == Stream.Notification))
                    return 0;
                return volumes.TryGetValue(streamType, out int v) ? v : 0;
            }
        }

        public int GetStreamMaxVolume(Stream streamType)
        {
            Seed();
            lock (Sync)
                return maxima.TryGetValue(streamType, out int v) ? v : 0;
        }

        // The lowest level of a stream (a call can not be muted).
        static int MinVolume(Stream streamType) => streamType == Stream.VoiceCall ? 1 : 0;

        /// <summary>
        /// AllowRingerModes is the only flag read: unlike Android, ShowUi shows no volume panel,
        /// and PlaySound and Vibrate give no feedback.
        /// </summary>
        public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags)
        {
            Seed();
            lock (Sync)
            {
                if (!maxima.TryGetValue(streamType, out int max))
                    return;
                volumes[streamType] = Math.Clamp(index, MinVolume(streamType), max);
                // On a phone, ring volume 0 puts the ringer into vibrate, and a ring volume > 0 back to normal.
                if (streamType == Stream.Ring && (flags & VolumeNotificationFlags.AllowRingerModes) != 0)
                    ringerMode = volumes[streamType] == 0 ? RingerMode.Vibrate : RingerMode.Normal;
            }
        }
    }
}

// Stand-in of Mono.Android: Android.Content.ContentResolver, answered by the device folder:
// - content://com.android.contacts/contacts[/lookup/KEY[/ID]]: device.json "contacts":
//   [{"id":1,"name":"A","phone":"123","starred":false,"lookup":"a","photo":"sdcard/pic.png"}]
// - content://com.android.calendar/calendars | events[/ID] | instances/when/BEGIN/END: device.json "calendar":
//   {"calendars":[{"id":1,"name":"Personal","account":"me","accountType":"local","color":"#FF0000"}],
//    "events":[{"id":1,"calendarId":1,"title":"X","start":"2026-12-14T10:00","end":"2026-12-14T11:00","allDay":false,"color":"#00FF00"}]}
// - content://media/external/images|video|audio/media[/ID]: the files under the device folder's sdcard/.
// - file:// uris and plain paths: the file itself (one row with _display_name, _size, _data).
// Insert/Update/Delete change an in-memory copy of the contacts and calendar rows (shared by all resolvers);
// a media Delete deletes the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Android.Database;

namespace Android.Content
{
    public partial class ContentResolver : Java.Lang.Object
    {
        public ContentResolver(Context context)
        {
            Context = context;
        }

        internal Context Context { get; }

        public const string SchemeContent = "content";
        public const string SchemeFile = "file";

        // ---- the device's provider data (one copy per process) ----

        sealed class Row : Dictionary<string, object>
        {
            public Row() : base(StringComparer.OrdinalIgnoreCase)
            {
            }
        }

        static readonly object Sync = new object();
        static List<Row> contacts, calendars, events;
        static long nextEventId = 1;
        static string seededFolder;

        static string Text(JsonNode node, string key) => node?[key] is JsonValue v ? v.ToString() : null;

        static long Number(JsonNode node, string key, long def)
        {
            var v = node?[key] as JsonValue;
            if (v == null) return def;
            if (v.TryGetValue(out long l)) return l;
            if (v.TryGetValue(out double d)) return (long)d;
            if (v.TryGetValue(out bool b)) return b ? 1 : 0;
            return long.TryParse(v.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long p) ? p : def;
        }

        static object ColorValue(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            try { return (long)Android.Graphics.Color.ParseColor(text).ToArgb(); }
            catch (ArgumentException) { return null; }
        }

        static long Millis(string text)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long ms)) return ms;
            // A date the device file gets wrong gives 0 (1970) rather than breaking every calendar query.
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var time))
                return 0;
            return new DateTimeOffset(time).ToUnixTimeMilliseconds();
        }

        static void Load()
        {
            // Seeded once per device folder (a test may switch folders in one process).
            if (contacts != null && seededFolder == Stub.Device.Folder)
                return;
            seededFolder = Stub.Device.Folder;
            nextEventId = 1;
            contacts = new List<Row>();
            if (Stub.Device.Setting("contacts") is JsonArray people)
            {
                int index = 0;
                foreach (var person in people)
                {
                    index++;
                    long id = Number(person, "id", index);
                    string photo = Text(person, "photo");
                    if (photo != null && !photo.Contains("://", StringComparison.Ordinal))
                        photo = "file://" + (Path.IsPathRooted(photo) ? photo : Path.Combine(Stub.Device.Folder, photo));
                    contacts.Add(new Row
                    {
                        ["_id"] = id,
                        ["display_name"] = Text(person, "name"),
                        ["lookup"] = Text(person, "lookup") ?? "lookup" + id.ToString(CultureInfo.InvariantCulture),
                        ["starred"] = Number(person, "starred", 0),
                        ["photo_uri"] = photo,
                        ["photo_thumb_uri"] = photo,
                        ["has_phone_number"] = string.IsNullOrEmpty(Text(person, "phone")) ? 0L : 1L,
                        ["data1"] = Text(person, "phone"),
                    });
                }
            }
            calendars = new List<Row>();
            if (Stub.Device.Setting("calendar", "calendars") is JsonArray cals)
            {
                int index = 0;
                foreach (var cal in cals)
                {
                    index++;
                    calendars.Add(new Row
                    {
                        ["_id"] = Number(cal, "id", index),
                        ["calendar_displayName"] = Text(cal, "name"),
                        ["account_name"] = Text(cal, "account") ?? Text(cal, "name"),
                        ["account_type"] = Text(cal, "accountType") ?? "LOCAL",
                        ["calendar_color"] = ColorValue(Text(cal, "color")),
                        ["visible"] = 1L,
                    });
                }
            }
            events = new List<Row>();
            if (Stub.Device.Setting("calendar", "events") is JsonArray evs)
            {
                foreach (var ev in evs)
                {
                    long id = Number(ev, "id", nextEventId);
                    nextEventId = Math.Max(nextEventId, id + 1);
                    long start = Millis(Text(ev, "start"));
                    events.Add(new Row
                    {
                        ["_id"] = id,
                        ["calendar_id"] = Number(ev, "calendarId", calendars.Count > 0 ? (long)calendars[0]["_id"] : 1),
                        ["title"] = Text(ev, "title"),
                        ["description"] = Text(ev, "description"),
                        ["eventLocation"] = Text(ev, "location"),
                        ["dtstart"] = start,
                        ["dtend"] = Text(ev, "end") == null ? start + 3600000 : Millis(Text(ev, "end")),
                        ["allDay"] = Number(ev, "allDay", 0),
                        ["eventColor"] = ColorValue(Text(ev, "color")),
                    });
                }
            }
        }

        // ---- media files under sdcard/ ----

        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp", ".heic" };
        static readonly string[] VideoExtensions = { ".mp4", ".3gp", ".mkv", ".webm", ".avi", ".mov", ".m4v" };
        static readonly string[] AudioExtensions = { ".mp3", ".wav", ".ogg", ".m4a", ".aac", ".flac", ".amr", ".mid", ".wma" };

        static string SdCard => Path.Combine(Stub.Device.Folder, "sdcard");

        static string MediaKind(Android.Net.Uri uri)
        {
            var segments = uri.PathSegments;
            return segments.Count >= 2 ? segments[1] : null;
        }

        /// <summary>A stable positive id for a file (from its path under sdcard/).</summary>
        static long MediaId(string file)
        {
            // Ids here are a hash of the file's path under sdcard/, so they stay the same across
            // runs, whereas Android's media ids are database row numbers.
            string relative = Path.GetRelativePath(SdCard, file).Replace('\\', '/');
            ulong hash = 14695981039346656037UL;
            foreach (char c in relative)
                hash = (hash ^ c) * 1099511628211UL;
            return (long)(hash % 1000000000000UL) + 1;
        }

        static string MimeOf(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ImageExtensions.Contains(ext)) return "image/" + (ext == ".jpg" ? "jpeg" : ext.TrimStart('.'));
            if (VideoExtensions.Contains(ext)) return "video/" + ext.TrimStart('.');
            if (AudioExtensions.Contains(ext)) return "audio/" + (ext == ".mp3" ? "mpeg" : ext.TrimStart('.'));
            return "application/octet-stream";
        }

        static Row FileRow(string file)
        {
            var info = new FileInfo(file);
            long modified = new DateTimeOffset(info.LastWriteTimeUtc).ToUnixTimeMilliseconds();
            return new Row
            {
                ["_id"] = MediaId(file),
                ["_data"] = info.FullName,
                ["_display_name"] = info.Name,
                ["title"] = Path.GetFileNameWithoutExtension(info.Name),
                ["_size"] = info.Exists ? info.Length : 0L,
                ["mime_type"] = MimeOf(file),
                ["datetaken"] = modified,
                ["date_added"] = modified / 1000,
                ["date_modified"] = modified / 1000,
                ["bucket_display_name"] = info.Directory?.Name,
                ["bucket_id"] = (long)(info.DirectoryName ?? "").GetHashCode(),
            };
        }

        static List<Row> MediaRows(string kind)
        {
            string[] extensions = kind == "images" ? ImageExtensions : kind == "video" ? VideoExtensions : kind == "audio" ? AudioExtensions : null;
            if (!Directory.Exists(SdCard))
                return new List<Row>();
            return Directory.EnumerateFiles(SdCard, "*", SearchOption.AllDirectories)
                .Where(f => extensions == null || extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Select(FileRow).ToList();
        }

        /// <summary>The media uri of a file (content://media/external/images|video|audio|file/media/ID).</summary>
        internal static Android.Net.Uri MediaUriOf(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string ext = Path.GetExtension(path).ToLowerInvariant();
            string kind = ImageExtensions.Contains(ext) ? "images" : VideoExtensions.Contains(ext) ? "video" : AudioExtensions.Contains(ext) ? "audio" : "file";
            return Android.Net.Uri.Parse("content://media/external/" + kind + "/media/" + MediaId(Path.GetFullPath(path)).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The file behind a file:// uri, a plain path or a media row uri; null when there is none.</summary>
        internal string FileOf(Android.Net.Uri uri)
        {
            if (uri == null)
                return null;
            if (uri.Scheme == null || uri.Scheme == SchemeFile)
                return uri.Path;
            if (uri.Scheme == SchemeContent && uri.Authority == "media")
            {
                long id = ContentUris.ParseId(uri);
                return MediaRows(MediaKind(uri)).FirstOrDefault(r => (long)r["_id"] == id)?["_data"] as string;
            }
            return null;
        }

        internal Android.Graphics.Bitmap DecodeMedia(Android.Net.Uri uri)
        {
            string file = FileOf(uri);
            return file == null ? null : Android.Graphics.BitmapFactory.DecodeFile(file);
        }

        // ---- the table of a uri ----

        List<Row> Table(Android.Net.Uri uri, out Func<Row, bool> rowFilter, out List<Row> store)
        {
            rowFilter = null;
            store = null;
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            if (uri.Scheme == null || uri.Scheme == SchemeFile)
            {
                string path = uri.Path;
                return File.Exists(path) ? new List<Row> { FileRow(path) } : new List<Row>();
            }
            var segments = uri.PathSegments;
            switch (uri.Authority)
            {
                case "com.android.contacts":
                    Load();
                    store = contacts;
                    if (segments.Count >= 3 && segments[1] == "lookup")
                    {
                        string key = segments[2];
                        rowFilter = r => (string)r["lookup"] == key;
                    }
                    else if (segments.Count >= 2 && long.TryParse(segments[1], out long contactId))
                    {
                        rowFilter = r => (long)r["_id"] == contactId;
                    }
                    return contacts;
                case "com.android.calendar":
                    Load();
                    string table = segments.Count > 0 ? segments[0] : null;
                    if (table == "calendars")
                    {
                        store = calendars;
                        return calendars;
                    }
                    if (table == "events")
                    {
                        store = events;
                        if (segments.Count >= 2 && long.TryParse(segments[1], out long eventId))
                            rowFilter = r => (long)r["_id"] == eventId;
                        return events;
                    }
                    if (table == "instances" && segments.Count >= 4 && long.TryParse(segments[2], out long begin) && long.TryParse(segments[3], out long end))
                        return Instances(begin, end);
                    throw new ArgumentException("Unknown URL " + uri);
                case "media":
                    var rows = MediaRows(MediaKind(uri));
                    if (segments.Count >= 4 && long.TryParse(segments[3], out long mediaId))
                        rowFilter = r => (long)r["_id"] == mediaId;
                    return rows;
                default:
                    // An unknown authority throws ArgumentException here in every call, including
                    // Query; Android's query returns null in that case, and only its insert,
                    // update and delete throw IllegalArgumentException.
                    throw new ArgumentException("Unknown URL " + uri);
            }
        }

        static long JulianDay(long millis)
        {
            var local = DateTimeOffset.FromUnixTimeMilliseconds(millis).ToLocalTime();
            return (long)Math.Floor((local.DateTime.Date - new DateTime(1970, 1, 1)).TotalDays) + 2440588;
        }

        static List<Row> Instances(long begin, long end)
        {
            var result = new List<Row>();
            // Each event gives exactly one instance here, whereas Android's calendar provider also
            // expands recurring events into one row per occurrence.
            foreach (var ev in events)
            {
                long start = (long)ev["dtstart"], stop = (long)ev["dtend"];
                if (stop < begin || start > end)
                    continue;
                var calendar = calendars.FirstOrDefault(c => (long)c["_id"] == (long)ev["calendar_id"]);
                var local = DateTimeOffset.FromUnixTimeMilliseconds(start).ToLocalTime();
                var localEnd = DateTimeOffset.FromUnixTimeMilliseconds(stop).ToLocalTime();
                result.Add(new Row
                {
                    ["_id"] = ev["_id"],
                    ["event_id"] = ev["_id"],
                    ["calendar_id"] = ev["calendar_id"],
                    ["calendar_displayName"] = calendar?["calendar_displayName"],
                    ["title"] = ev["title"],
                    ["eventLocation"] = ev["eventLocation"],
                    ["begin"] = start,
                    ["end"] = stop,
                    ["allDay"] = ev["allDay"],
                    ["eventColor"] = ev["eventColor"] ?? calendar?["calendar_color"],
                    ["startDay"] = JulianDay(start),
                    ["endDay"] = JulianDay(stop),
                    ["startMinute"] = (long)local.TimeOfDay.TotalMinutes,
                    ["endMinute"] = (long)localEnd.TimeOfDay.TotalMinutes,
                });
            }
            return result;
        }

        // ---- a small SQL subset for selections and sort orders ----

        static readonly Regex Clause = new Regex(@"^\s*\(?\s*(\w+)\s*(=|==|!=|<>|<=|>=|<|>|LIKE|IN)\s*(.+?)\s*\)?\s*$", RegexOptions.IgnoreCase);

        static bool Matches(Row row, string selection, string[] args)
        {
            if (string.IsNullOrWhiteSpace(selection))
                return true;
            int argIndex = 0;
            // Only AND joins clauses here, with no OR, NOT or grouping as in Android's SQLite
            // selections, so such text ends up inside one clause's operand or does not match the
            // pattern.
            foreach (string part in Regex.Split(selection, @"\s+AND\s+", RegexOptions.IgnoreCase))
            {
                var m = Clause.Match(part);
                if (!m.Success)
                    continue; // an expression this stand-in does not understand does not filter
                string column = m.Groups[1].Value, op = m.Groups[2].Value.ToUpperInvariant(), operand = m.Groups[3].Value.Trim();
                var values = new List<string>();
                string list = op == "IN" ? operand.Trim('(', ')') : operand;
                foreach (string item in list.Split(','))
                {
                    string token = item.Trim();
                    if (token == "?")
                        values.Add(args != null && argIndex < args.Length ? args[argIndex++] : null);
                    else
                        values.Add(token.Trim('\'', '"'));
                }
                row.TryGetValue(column, out object cell);
                string cellText = cell switch { null => null, IFormattable f => f.ToString(null, CultureInfo.InvariantCulture), _ => cell.ToString() };
                bool ok;
                switch (op)
                {
                    case "IN": ok = values.Contains(cellText); break;
                    case "!=": case "<>": ok = cellText != values[0]; break;
                    case "LIKE":
                        string pattern = "^" + Regex.Escape(values[0] ?? "").Replace("%", ".*").Replace("_", ".") + "$";
                        ok = cellText != null && Regex.IsMatch(cellText, pattern, RegexOptions.IgnoreCase);
                        break;
                    case "=": case "==": ok = cellText == values[0]; break;
                    default:
                        ok = double.TryParse(cellText, NumberStyles.Float, CultureInfo.InvariantCulture, out double a)
                            && double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double b)
                            && (op == "<" ? a < b : op == ">" ? a > b : op == "<=" ? a <= b : a >= b);
                        break;
                }
                if (!ok)
                    return false;
            }
            return true;
        }

        static IEnumerable<Row> Sort(IEnumerable<Row> rows, string sortOrder)
        {
            if (string.IsNullOrWhiteSpace(sortOrder))
                return rows;
            IOrderedEnumerable<Row> sorted = null;
            foreach (string part in sortOrder.Split(','))
            {
                var words = part.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                string column = words[0];
                bool descending = words.Length > 1 && words[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
                Func<Row, object> key = r => r.TryGetValue(column, out object v) ? v : null;
                var comparer = Comparer<object>.Create(CompareCells);
                sorted = sorted == null
                    ? (descending ? rows.OrderByDescending(key, comparer) : rows.OrderBy(key, comparer))
                    : (descending ? sorted.ThenByDescending(key, comparer) : sorted.ThenBy(key, comparer));
            }
            return sorted ?? rows;
        }

        static int CompareCells(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is string sa && b is string sb) return string.Compare(sa, sb, StringComparison.OrdinalIgnoreCase);
            try { return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture)); }
            catch (Exception) { return string.CompareOrdinal(a.ToString(), b.ToString()); }
        }

        // ---- the ContentResolver API ----

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            List<Row> rows;
            lock (Sync)
            {
                var table = Table(uri, out var rowFilter, out _);
                rows = Sort(table.Where(r => (rowFilter == null || rowFilter(r)) && Matches(r, selection, selectionArgs)), sortOrder)
                    .Select(r => { var copy = new Row(); foreach (var pair in r) copy[pair.Key] = pair.Value; return copy; }).ToList();
            }
            // With a null projection the columns come from the first matching row, so an empty
            // result has no columns, whereas an Android SQLite cursor still lists the table's
            // columns.
            string[] columns = projection ?? rows.FirstOrDefault()?.Keys.ToArray() ?? Array.Empty<string>();
            var cursor = new MatrixCursor(columns);
            foreach (var row in rows)
                cursor.AddRow(columns.Select(c => row.TryGetValue(c, out object v) ? v : null).ToArray());
            return cursor;
        }

        /// <summary>The column values of a ContentValues.</summary>
        static Dictionary<string, object> ValuesOf(ContentValues values)
        {
            var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (values != null)
                foreach (var key in values.KeySet())
                    result[key] = Plain(values.Get(key));
            return result;
        }

        static object Plain(object value) => value switch
        {
            Java.Lang.JavaValue wrapped => Plain(wrapped.Value),
            Java.Lang.String text => text.ToString(),
            int i => (long)i,
            short s => (long)s,
            bool b => b ? 1L : 0L,
            _ => value,
        };

        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            lock (Sync)
            {
                Table(url, out _, out var store);
                // Only the calendar events table accepts inserts in this stub, and every other uri
                // throws NotSupportedException, whereas Android passes an insert to whichever
                // provider owns the uri.
                if (store == null || store != events)
                    throw new NotSupportedException("Insert is not supported for " + url);
                var row = new Row { ["_id"] = nextEventId++ };
                foreach (var pair in ValuesOf(values))
                    row[pair.Key] = pair.Value;
                foreach (string column in new[] { "calendar_id", "title", "description", "eventLocation", "dtstart", "dtend", "allDay", "eventColor" })
                    if (!row.ContainsKey(column))
                        row[column] = column == "dtstart" || column == "dtend" || column == "allDay" ? 0L : null;
                events.Add(row);
                return ContentUris.WithAppendedId(Android.Provider.CalendarContract.Events.ContentUri, (long)row["_id"]);
            }
        }

        public int Update(Android.Net.Uri uri, ContentValues values, string where, string[] selectionArgs)
        {
            var changes = ValuesOf(values);
            lock (Sync)
            {
                var table = Table(uri, out var rowFilter, out var store);
                // Media and file uris have no store, so they throw NotSupportedException here,
                // whereas Android's media provider accepts updates to its rows.
                if (store == null)
                    throw new NotSupportedException("Update is not supported for " + uri);
                int count = 0;
                foreach (var row in table.Where(r => (rowFilter == null || rowFilter(r)) && Matches(r, where, selectionArgs)))
                {
                    foreach (var pair in changes)
                        row[pair.Key] = pair.Value;
                    count++;
                }
                return count;
            }
        }

        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
        {
            lock (Sync)
            {
                var table = Table(url, out var rowFilter, out var store);
                var doomed = table.Where(r => (rowFilter == null || rowFilter(r)) && Matches(r, where, selectionArgs)).ToList();
                if (store != null)
                {
                    foreach (var row in doomed)
                        store.Remove(row);
                    return doomed.Count;
                }
                int count = 0;
                foreach (var row in doomed)
                    if (row.TryGetValue("_data", out object path) && path is string file && File.Exists(file))
                    {
                        File.Delete(file);
                        count++;
                    }
                return count;
            }
        }

        /// <summary>The content of a file:// uri, a path, a media row or a contact photo; FileNotFoundException otherwise.</summary>
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            string file = FileOf(uri);
            if (file == null || !File.Exists(file))
                throw new FileNotFoundException("No content provider or file: " + uri, file);
            return new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>The file behind a uri, as OpenInputStream finds it; FileNotFoundException otherwise.</summary>
        public Android.Content.Res.AssetFileDescriptor OpenAssetFileDescriptor(Android.Net.Uri uri, string mode)
        {
            string file = FileOf(uri);
            if (file == null || !File.Exists(file))
                throw new FileNotFoundException("No content provider or file: " + uri, file);
            return new Android.Content.Res.AssetFileDescriptor(new Java.IO.FileDescriptor { Path = file });
        }

        /// <summary>A thumbnail of an image (media row, file uri or path), scaled to fit the size; throws
        /// FileNotFoundException when there is no such image, as Android does.</summary>
        public Android.Graphics.Bitmap LoadThumbnail(Android.Net.Uri uri, Android.Util.Size size, Android.OS.CancellationSignal signal)
        {
            var bitmap = DecodeMedia(uri) ?? throw new FileNotFoundException("No thumbnail for " + uri);
            int width = size?.Width ?? bitmap.Width;
            int height = size?.Height ?? bitmap.Height;
            float scale = Math.Min(1f, Math.Min((float)width / bitmap.Width, (float)height / bitmap.Height));
            return scale >= 1f ? bitmap : Android.Graphics.Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)), true);
        }
    }
}

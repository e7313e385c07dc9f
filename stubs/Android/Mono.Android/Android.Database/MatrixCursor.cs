// Stand-in of Mono.Android: Android.Database.MatrixCursor, a cursor over rows kept in memory (the stand-in's
// ContentResolver answers every query with one).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Android.Database
{
    public partial class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows = new List<object[]>();
        int position = -1;

        public MatrixCursor(string[] columnNames)
        {
            columns = columnNames ?? Array.Empty<string>();
        }

        public void AddRow(object[] columnValues)
        {
            if (columnValues.Length != columns.Length)
                throw new ArgumentException("columnNames.length = " + columns.Length + ", columnValues.length = " + columnValues.Length);
            rows.Add((object[])columnValues.Clone());
        }

        public int Count => rows.Count;

        bool closed;

        bool MoveToPosition(int newPosition)
        {
            if (newPosition >= rows.Count)
            {
                position = rows.Count;
                return false;
            }
            if (newPosition < 0)
            {
                position = -1;
                return false;
            }
            position = newPosition;
            return true;
        }

        public bool MoveToFirst() => MoveToPosition(0);

        public bool MoveToNext() => MoveToPosition(position + 1);

        public int GetColumnIndex(string columnName)
        {
            for (int i = 0; i < columns.Length; i++)
                if (string.Equals(columns[i], columnName, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        object Value(int columnIndex)
        {
            if (closed)
                throw new InvalidOperationException("the cursor is closed");
            if (position < 0 || position >= rows.Count)
                throw new IndexOutOfRangeException("Index " + position + " requested, with a size of " + rows.Count);
            if (columnIndex < 0 || columnIndex >= columns.Length)
                throw new IndexOutOfRangeException("column index " + columnIndex + " out of range");
            return rows[position][columnIndex];
        }

        /// <summary>
        /// A boolean gives "1" or "0" here, while Android's MatrixCursor gives value.toString(),
        /// which is "true" or "false".
        /// </summary>
        public string GetString(int columnIndex)
        {
            object value = Value(columnIndex);
            return value switch
            {
                null => null,
                bool b => b ? "1" : "0",
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString(),
            };
        }

        double Number(int columnIndex)
        {
            object value = Value(columnIndex);
            return value switch
            {
                null => 0,
                bool b => b ? 1 : 0,
                string s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0,
                _ => Convert.ToDouble(value, CultureInfo.InvariantCulture),
            };
        }

        public int GetInt(int columnIndex) => (int)GetLong(columnIndex);

        /// <summary>
        /// A string that is not a number gives 0 here, and a boolean gives 1 or 0. Android's
        /// MatrixCursor throws NumberFormatException for both. GetInt also truncates a long that
        /// does not fit in an int, where Android's parseInt throws.
        /// </summary>
        public long GetLong(int columnIndex)
        {
            object value = Value(columnIndex);
            if (value is long l) return l;
            if (value is int i) return i;
            if (value is string s && long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long parsed)) return parsed;
            return (long)Number(columnIndex);
        }

        public void Close() => closed = true;

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }
    }
}

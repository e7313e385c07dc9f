// Stand-in of Mono.Android: Android.Database.ICursor, read access to the rows of a query result.
using System;

namespace Android.Database
{
    public partial interface ICursor : IDisposable
    {
        int Count { get; }

        int Position { get; }

        int ColumnCount { get; }

        string[] GetColumnNames();

        bool IsFirst { get; }

        bool IsLast { get; }

        bool IsBeforeFirst { get; }

        bool IsAfterLast { get; }

        bool IsClosed { get; }

        bool Move(int offset);

        bool MoveToPosition(int position);

        bool MoveToFirst();

        bool MoveToLast();

        bool MoveToNext();

        bool MoveToPrevious();

        int GetColumnIndex(string columnName);

        int GetColumnIndexOrThrow(string columnName);

        string GetColumnName(int columnIndex);

        string GetString(int columnIndex);

        short GetShort(int columnIndex);

        int GetInt(int columnIndex);

        long GetLong(int columnIndex);

        float GetFloat(int columnIndex);

        double GetDouble(int columnIndex);

        byte[] GetBlob(int columnIndex);

        bool IsNull(int columnIndex);

        void Close();
    }
}

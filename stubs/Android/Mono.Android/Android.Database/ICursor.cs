// Stand-in of Mono.Android: Android.Database.ICursor, read access to the rows of a query result.
using System;

namespace Android.Database
{
    public partial interface ICursor : IDisposable
    {
        int Count { get; }

        bool MoveToFirst();

        bool MoveToNext();

        int GetColumnIndex(string columnName);

        string GetString(int columnIndex);

        int GetInt(int columnIndex);

        long GetLong(int columnIndex);

        void Close();
    }
}

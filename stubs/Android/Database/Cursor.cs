// Stand-in for Android.Database: ICursor, and a cursor over rows held in memory.
namespace Android.Database
{
    public interface ICursor : Android.Runtime.IJavaObject
    {
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        void Close();
    }

    internal sealed class ListCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows;
        int position = -1;

        public ListCursor(string[] columns, List<object[]> rows) { this.columns = columns; this.rows = rows; }

        public bool MoveToFirst() => (position = 0) < rows.Count;
        public bool MoveToNext() => ++position < rows.Count;
        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
        public int GetInt(int columnIndex) => Convert.ToInt32(rows[position][columnIndex]);
        public long GetLong(int columnIndex) => Convert.ToInt64(rows[position][columnIndex]);
        /// <summary>
        /// Releases nothing, so the cursor stays readable; Android's cursor throws when read after
        /// Close.
        /// </summary>
        public void Close() { }
    }
}

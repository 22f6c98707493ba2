// Stand-in for Android.Content.ContentResolver/ContentValues/ContentUris: the device's MediaStore
// Downloads table, kept in memory with its files in the data folder's Download folder; every change is logged.
using System.Text.RegularExpressions;
using Android.Database;
using Device = AndroidStandIn.Device;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public sealed class ContentValues : Java.Lang.Object
    {
        internal Dictionary<string, object> Values { get; } = new();
        public void Put(string key, string value) => Values[key] = value;
        public void Put(string key, long value) => Values[key] = value;
        public void Put(string key, bool value) => Values[key] = value;
        public void Clear() => Values.Clear();
        public override string ToString() => string.Join(", ", Values.Select(kv => $"{kv.Key}={kv.Value}"));
    }

    public static class ContentUris
    {
        public static Uri WithAppendedId(Uri contentUri, long id) => Uri.Parse($"{contentUri}/{id}");
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
        readonly List<Dictionary<string, object>> rows = new();
        long nextId = 1;

        public Uri Insert(Uri uri, ContentValues values)
        {
            var row = new Dictionary<string, object>(values.Values) { ["_id"] = nextId++ };
            lock (rows) rows.Add(row);
            var rowUri = ContentUris.WithAppendedId(uri, (long)row["_id"]);
            Device.Log($"mediastore insert {rowUri} {values}");
            return rowUri;
        }

        public Stream OpenOutputStream(Uri uri) => File.Create(FileOf(Find(uri)));

        public int Update(Uri uri, ContentValues values, string where, string[] selectionArgs)
        {
            var targets = Select(uri, where, selectionArgs);
            foreach (var row in targets) foreach (var kv in values.Values) row[kv.Key] = kv.Value;
            Device.Log($"mediastore update {uri} {values} ({targets.Count} rows)");
            return targets.Count;
        }

        public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // Projection and sortOrder are ignored: each column that any matched row holds comes
            // back, in insertion order, whereas MediaStore returns only the projected columns,
            // sorted as asked.
            var found = Select(uri, selection, selectionArgs);
            var columns = found.SelectMany(r => r.Keys).Distinct().ToArray();
            return new ListCursor(columns, found.Select(r => columns.Select(c => r.GetValueOrDefault(c)).ToArray()).ToList());
        }

        public int Delete(Uri uri, string where, string[] selectionArgs)
        {
            var targets = Select(uri, where, selectionArgs);
            foreach (var row in targets)
            {
                File.Delete(FileOf(row));
                lock (rows) rows.Remove(row);
            }
            Device.Log($"mediastore delete {uri} {where} [{string.Join(",", selectionArgs ?? Array.Empty<string>())}] ({targets.Count} rows)");
            return targets.Count;
        }

        static string FileOf(Dictionary<string, object> row) =>
            Path.Combine(Device.Dir("Download"), row.GetValueOrDefault("_display_name") as string ?? row["_id"].ToString());

        Dictionary<string, object> Find(Uri uri) =>
            Select(uri, null, null).FirstOrDefault() ?? throw new Java.IO.IOException("No such row: " + uri);

        /// <summary>Rows of the uri (a table, or one row when it ends in an id) matching "col = ?" / "col LIKE ?" terms joined by OR.</summary>
        List<Dictionary<string, object>> Select(Uri uri, string selection, string[] args)
        {
            var last = uri.ToString().Split('/')[^1];
            bool byId = long.TryParse(last, out var id);
            // Only OR-joined "col = ?" and "col LIKE ?" terms are understood, each taking the
            // argument at its own position; MediaStore hands the selection to SQLite, which
            // accepts any WHERE clause.
            var terms = string.IsNullOrEmpty(selection) ? Array.Empty<string>() : Regex.Split(selection, @"\s+OR\s+", RegexOptions.IgnoreCase);
            lock (rows)
                return rows.Where(r => (!byId || (long)r["_id"] == id) && (terms.Length == 0 || terms.Select((t, i) => Matches(r, t, args[i])).Any(m => m))).ToList();
        }

        static bool Matches(Dictionary<string, object> row, string term, string arg)
        {
            var m = Regex.Match(term.Trim(), @"^(\w+)\s*(=|LIKE)\s*\?$", RegexOptions.IgnoreCase);
            var value = row.GetValueOrDefault(m.Groups[1].Value)?.ToString() ?? "";
            if (m.Groups[2].Value == "=") return value == arg;
            var pattern = "^" + Regex.Escape(arg).Replace("%", ".*").Replace("_", ".") + "$";
            return Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase);
        }
    }
}

// Stand-in for Android.App.DownloadManager: the system download service; the AndroidHost registers the
// downloads it finished (Register) and broadcasts their completion.
using Android.Database;

namespace Android.App
{
    public enum DownloadStatus { Pending = 1, Running = 2, Paused = 4, Successful = 8, Failed = 16 }

    public sealed class DownloadManager : Java.Lang.Object
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ExtraDownloadId = "extra_download_id";
        public const string ColumnId = "_id";
        public const string ColumnStatus = "status";
        public const string ColumnMediaType = "media_type";

        static readonly List<(long Id, DownloadStatus Status, string MimeType)> downloads = new();

        /// <summary>Adds a download the device made; returns its id (for the ExtraDownloadId of the broadcast).</summary>
        public static long Register(DownloadStatus status, string mimeType = "application/vnd.android.package-archive")
        {
            lock (downloads)
            {
                downloads.Add((downloads.Count + 1, status, mimeType));
                return downloads.Count;
            }
        }

        public sealed class Query : Java.Lang.Object
        {
            internal long[] Ids { get; private set; }
            public Query SetFilterById(params long[] ids) { Ids = ids; return this; }
        }

        public ICursor InvokeQuery(Query query)
        {
            // This cursor has only the id, status and media type columns, while Android's also has
            // the title, local URI, reason and byte counts.
            lock (downloads)
                return new ListCursor(new[] { ColumnId, ColumnStatus, ColumnMediaType },
                    downloads.Where(d => query.Ids == null || query.Ids.Contains(d.Id))
                        .Select(d => new object[] { d.Id, (int)d.Status, d.MimeType }).ToList());
        }

        public string GetMimeTypeForDownloadedFile(long id)
        {
            lock (downloads) return downloads.FirstOrDefault(d => d.Id == id).MimeType;
        }
    }
}

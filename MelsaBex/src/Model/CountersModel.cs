/*
 * Keeps counters and open-state flags in the counters table, read and written by key through the
 * shared SQLite connection.
 */
using MelsaBex.DAO;
using SQLite;

namespace MelsaBex.Model
{
    [Table("counters")]
    class CountersModel
    {
        [PrimaryKey] public int Id { get; set; }
        public int DocNumber { get; set; }
        public int LastNSU { get; set; }
        public int FlagInitialized { get; set; }
        public int FlagOpen { get; set; }
        public string OpenDate { get; set; }

        /// <summary>
        /// Returns sqlite-net's result, which tells whether the table was newly created or already
        /// existed.
        /// </summary>
        public CreateTableResult CreateTable()
        {
            return LocalDatabaseAccess.SQLiteConn.CreateTable<CountersModel>();
        }

        public bool Save(CountersModel counters)
        {
            // True when a row was written; a duplicate Id makes sqlite-net throw instead of
            // returning false.
            return LocalDatabaseAccess.SQLiteConn.Insert(counters) > 0;
        }

        public CountersModel Get()
        {
            // Reads only the row whose Id is 1, and returns null when that row is missing.
            return LocalDatabaseAccess.SQLiteConn.Find<CountersModel>(1);
        }

        public void Update(CountersModel counters)
        {
            LocalDatabaseAccess.SQLiteConn.Update(counters);
        }
    }
}

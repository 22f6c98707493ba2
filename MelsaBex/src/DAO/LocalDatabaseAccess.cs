using MelsaBex.Model;
using MelsaBex.Services;
using SQLite;

namespace MelsaBex.DAO
{
    /// <summary>
    /// The one SQLite connection of the app, opened at the path the platform service gives.
    /// </summary>
    public class LocalDatabaseAccess
    {
        /// <summary>
        /// The tables that an init replaces and keeps as &lt;table&gt;_backup until it ends; the same list
        /// that frame.CheckBackupTables drops.
        /// </summary>
        public static readonly string[] BackupTables = { "betType", "cutvalues", "aceitos", "loterias", "iso_errors", "mensagens", "logo" };

        public static SQLiteConnection SQLiteConn { get; private set; }

        /// <summary>
        /// Opens the database and creates every model's table that is missing.
        /// </summary>
        public static SQLiteConnection GetConnection()
        {
            var path = DependencyService.Get<ISQLiteDatabaseService>().GetDatabasePath();
            SQLiteConn = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            SQLiteConn.CreateTable<ConfigModel>();
            SQLiteConn.CreateTable<CountersModel>();
            SQLiteConn.CreateTable<CutValuesModel>();
            SQLiteConn.CreateTable<AceitosModel>();
            SQLiteConn.CreateTable<BetTypeModel>();
            SQLiteConn.CreateTable<FooterModel>();
            SQLiteConn.CreateTable<IsoErrorsModel>();
            SQLiteConn.CreateTable<JogosModel>();
            SQLiteConn.CreateTable<LogoModel>();
            SQLiteConn.CreateTable<LoteriasModel>();
            SQLiteConn.CreateTable<MensagensModel>();
            SQLiteConn.CreateTable<ModalidadesModel>();
            SQLiteConn.CreateTable<SpecialModModel>();
            return SQLiteConn;
        }

        public static bool TableExists(string table)
        {
            return SQLiteConn.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE type='table' AND name=?", table) > 0;
        }

        public static bool IsColumnExists(string table, string column)
        {
            return SQLiteConn.Query<SqliteTableInfo>($"PRAGMA table_info({table})").Any(c => c.name == column);
        }

        /// <summary>
        /// Puts back every table whose backup an unfinished init left; does nothing when there is none.
        /// </summary>
        public void RestoreFromBackup()
        {
            foreach (var table in BackupTables)
            {
                if (!TableExists(table + "_backup"))
                    continue;
                SQLiteConn.Execute($"DROP TABLE IF EXISTS {table}");
                SQLiteConn.Execute($"ALTER TABLE {table}_backup RENAME TO {table}");
            }
        }
    }
}

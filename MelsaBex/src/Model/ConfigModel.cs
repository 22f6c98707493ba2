using MelsaBex.DAO;
using SQLite;
using System;
using System.Linq;

namespace MelsaBex.Model
{
    /// <summary>
    /// Update's raw SQL statements use this same table name, so the two must change together.
    /// </summary>
    [Table("pos_config")]
    public class ConfigModel
    {
        /// <summary>
        /// Each new instance carries key 1, so a saved row becomes row 1 and Update finds it by
        /// that key; inserting a second object with the default key would clash with the first.
        /// </summary>
        [PrimaryKey] public int Id { get; set; } = 1;

        public string PrimaryHost { get; set; }
        public string HostPort { get; set; }
        public string SerialNumber { get; set; }
        public bool Status { get; set; }
        public string FTPUser { get; set; }
        public string DownloadPort { get; set; }
        public string BackupHost { get; set; }
        public bool PrintHeader { get; set; }
        public bool PrintLogo { get; set; }
        public bool PrintQtdNumbers { get; set; }
        public bool Collector { get; set; }
        public bool MenuCash { get; set; }
        public bool AllowCancel { get; set; }
        public bool MenuWinners { get; set; }
        public bool MenuPartialResume { get; set; }
        public bool UseLeaf { get; set; }
        public bool MenuSettle { get; set; }
        public bool MenuLimits { get; set; }
        public bool ShowModalityName { get; set; }
        /// <summary>
        /// These initializers (MenuGame, ResultsMaxQty, ChangePouleOnRepeat, MaxLotteries) only set
        /// the value of a newly constructed object; any value loaded or assigned afterwards
        /// replaces it.
        /// </summary>
        public bool MenuGame { get; set; } = true;
        public bool ModalityNextFinish { get; set; }
        public bool ValeDafaultFinish { get; set; }
        public bool ValeHideLetter { get; set; }
        public bool PrintBarcode { get; set; }
        public bool HideCombinedTicket { get; set; }
        public bool HideMCTicket { get; set; }
        public bool FakeRecharge { get; set; }
        public bool CashReadOrigin { get; set; }
        public bool CashReadSellerCode { get; set; }
        public bool ReducedCollectorTicket { get; set; }
        public bool ConfirmScreen { get; set; }
        public bool AmountDivision { get; set; }
        public bool AmountBetall { get; set; }
        public string AmountMask { get; set; }
        public string ToastType { get; set; }
        public bool SaleOnDay { get; set; }
        public string IdleTitle { get; set; }
        public string TechPassw { get; set; }
        public string BlockPassw { get; set; }
        public bool MenuChangeComm { get; set; }
        public string BlockedTerminal { get; set; }
        public string Headers { get; set; }
        public string Agent { get; set; }
        public string PwdAgent { get; set; }
        public int PercentBonus { get; set; }
        public int ReadToast { get; set; }
        public int Treino { get; set; }
        public string RFU { get; set; }
        public string PwdTechinical { get; set; }
        public int AllowRePrint { get; set; }
        public int AllowToast { get; set; }
        public int MinToast { get; set; }
        public string IdentCode { get; set; }
        public string TerminalId { get; set; }
        public bool StatusOK { get; set; }
        public int HoldPrize { get; set; }
        public int OnlineSale { get; set; }
        public string Rfu2 { get; set; }
        public string CollectorCode { get; set; }
        public string CollectorPass { get; set; }
        public int IdleTime { get; set; }
        public string PwdOffline { get; set; }
        public int MaxOffline { get; set; }
        public int MaxGames { get; set; }
        public int ResultsMaxQty { get; set; } = 10;
        public string HostDate { get; set; }
        public string TableVersionNumber { get; set; }
        public string wppTypeToSend { get; set; }
        public bool printSecondCancelTicket { get; set; }
        public bool ChangePouleOnRepeat { get; set; } = true;
        public string cashOptions { get; set; }
        public int MaxLotteries { get; set; } = 4;
        public string InitialCode { get; set; }
        public string PouleShortcut { get; set; }
        public bool ShowExtraFooter { get; set; }
        public bool MenuCollectorReceive { get; set; }
        public bool ShowAltQrCode { get; set; }
        public string LinkQrCode { get; set; }
        /// <summary>
        /// sqlite-net stores the enum as its integer value, so the column holds the number behind
        /// each member.
        /// </summary>
        public PrinterModelDevice ModelDevice { get; set; }
        public string BondedDeviceAddress { get; set; }

        /// <summary>
        /// Only NONE and BLUETOOTH have explicit values and the rest count up from 1, so X1_S30 is
        /// 2, ARNY 5 and GERTEC_720 12; inserting or reordering a member would change what already
        /// stored numbers mean.
        /// </summary>
        public enum PrinterModelDevice
        {
            NONE = 0,
            BLUETOOTH = 1,
            X1_S30,
            PAX,
            ESCPOS,
            ARNY,
            O1,
            POSITIVO_L300,
            POSITIVO_L400,
            POSITIVO_L3,
            NEWLAND_N910,
            GERTEC_700,
            GERTEC_720
        };

        public static void CreateTable()
        {
            LocalDatabaseAccess.SQLiteConn.CreateTable<ConfigModel>();
        }

        /// <summary>
        /// Inserts the object passed in, not this instance; with the default key of 1 it becomes
        /// row 1.
        /// </summary>
        public void Save(ConfigModel config)
        {
            LocalDatabaseAccess.SQLiteConn.Insert(config);
        }

        public ConfigModel Get()
        {
            // The null-conditional operators make this return null when the shared connection is
            // null, as well as when the table has no rows.
            return LocalDatabaseAccess.SQLiteConn?.Table<ConfigModel>()?.FirstOrDefault();
        }

        /// <summary>
        /// Brings the pos_config schema up to date before writing, then updates the row whose Id
        /// matches config.Id.
        /// </summary>
        public void Update(ConfigModel config)
        {
            // NOVA COLUNA
            if (!LocalDatabaseAccess.IsColumnExists("pos_config", "ModelDevice"))
            {
                LocalDatabaseAccess.SQLiteConn.Execute("ALTER TABLE pos_config ADD COLUMN ModelDevice");
            }

            // NOVA COLUNA
            if (!LocalDatabaseAccess.IsColumnExists("pos_config", "BondedDeviceAddress"))
            {
                LocalDatabaseAccess.SQLiteConn.Execute("ALTER TABLE pos_config ADD COLUMN BondedDeviceAddress");
            }

            // REMOCAO DA COLUNA DefaultPrinterIsReady OU IsPaired
            bool shouldMigrate = LocalDatabaseAccess.IsColumnExists("pos_config", "DefaultPrinterIsReady") ||
                                 LocalDatabaseAccess.IsColumnExists("pos_config", "IsPaired");

            if (shouldMigrate)
            {
                try
                {
                    // The rename, create, copy and drop run in one transaction, so a failure part
                    // way rolls back to the original table.
                    LocalDatabaseAccess.SQLiteConn.BeginTransaction();

                    // Collect the column names of the current schema
                    var properties = typeof(ConfigModel).GetProperties().Select(p => p.Name).ToList();
                    var columns = string.Join(", ", properties);

                    // Rename the old table to a backup
                    LocalDatabaseAccess.SQLiteConn.Execute("ALTER TABLE pos_config RENAME TO pos_config_old_backup");

                    // Create the new table with updated schema
                    CreateTable();

                    // Insert back all data
                    var insertQuery = $"INSERT INTO pos_config ({columns}) SELECT {columns} FROM pos_config_old_backup";
                    LocalDatabaseAccess.SQLiteConn.Execute(insertQuery);

                    // Drop the backup table
                    LocalDatabaseAccess.SQLiteConn.Execute("DROP TABLE pos_config_old_backup");
                    LocalDatabaseAccess.SQLiteConn.Commit();
                }
                catch (Exception ex)
                {
                    // The new exception carries only the message text of the original one.
                    LocalDatabaseAccess.SQLiteConn.Rollback();
                    throw new Exception("Falha ao migrar a tabela pos_config: " + ex.Message);
                }
            }

            // sqlite-net matches the row by primary key; if no row has config.Id, nothing changes.
            LocalDatabaseAccess.SQLiteConn.Update(config);
        }
    }

    public static class PrinterModelExtensions
    {
        /// <summary>
        /// True only for POSITIVO_L300, POSITIVO_L400 and POSITIVO_L3; every other member, NONE
        /// included, gives false.
        /// </summary>
        public static bool IsPositivoPrinter(this ConfigModel.PrinterModelDevice model)
        {
            return model == ConfigModel.PrinterModelDevice.POSITIVO_L300 ||
                   model == ConfigModel.PrinterModelDevice.POSITIVO_L400 ||
                   model == ConfigModel.PrinterModelDevice.POSITIVO_L3;
        }
    }

    public class SqliteTableInfo
    {
        public int cid { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public int notnull { get; set; }
        public string dflt_value { get; set; }
        public int pk { get; set; }
    }
}

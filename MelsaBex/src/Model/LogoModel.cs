/*
 * Stores logo data as text in the logo table and reads back a single value.
 */
using MelsaBex.DAO;
using SQLite;
using System.Linq;

namespace MelsaBex.Model
{
    /// <summary>
    /// With no primary key, each Save adds another row, while GetLogoData reads only the first row
    /// SQLite returns.
    /// </summary>
    [Table("logo")]
    public class LogoModel
    {
        public string LogoData { get; set; }

        public void CreateTable()
        {
            LocalDatabaseAccess.SQLiteConn.CreateTable<LogoModel>();
        }

        public bool Save(LogoModel msg)
        {
            return (LocalDatabaseAccess.SQLiteConn.Insert(msg) > 0);
        }

        public string GetLogoData()
        {
            // Null when the table is empty.
            return LocalDatabaseAccess.SQLiteConn.Table<LogoModel>().FirstOrDefault()?.LogoData;
        }
    }
}

/*
 * Holds footer text lines in the footer table; Save appends one line and Get returns them all.
 */
using MelsaBex.DAO;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace MelsaBex.Model
{
    /// <summary>
    /// With no primary key, saving the same text twice stores two rows.
    /// </summary>
    [Table("footer")]
    public class FooterModel
    {
        public string FooterDesc { get; set; }

        public void CreateTable()
        {
            LocalDatabaseAccess.SQLiteConn.CreateTable<FooterModel>();
        }

        public bool Save(FooterModel msg)
        {
            return (LocalDatabaseAccess.SQLiteConn.Insert(msg) > 0);
        }

        public List<FooterModel> Get()
        {
            // No ORDER BY is given, so rows come back in whatever order SQLite returns.
            return LocalDatabaseAccess.SQLiteConn.Table<FooterModel>().ToList();
        }
    }
}

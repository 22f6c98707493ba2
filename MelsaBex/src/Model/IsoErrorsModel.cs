/*
 * Keeps a lookup table in iso_errors that maps numeric error codes to message text.
 */
using MelsaBex.DAO;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace MelsaBex.Model
{
    [Table("iso_errors")]
    public class IsoErrorsModel
    {
        /// <summary>
        /// ErrId is the key that Get looks up, so each code can be stored only once.
        /// </summary>
        [PrimaryKey] public int ErrId { get; set; }
        public string ErrMessage { get; set; }

        public void CreateTable()
        {
            LocalDatabaseAccess.SQLiteConn.CreateTable<IsoErrorsModel>();
        }

        public bool Save(IsoErrorsModel error)
        {
            // Saving a code that is already present makes the insert throw rather than return
            // false.
            return (LocalDatabaseAccess.SQLiteConn.Insert(error) > 0);
        }

        /// <summary>
        /// Null when the code is not in the table.
        /// </summary>
        public string Get(int id)
        {
            return LocalDatabaseAccess.SQLiteConn.Find<IsoErrorsModel>(id)?.ErrMessage;
        }

        public List<IsoErrorsModel> GetAll()
        {
            // Returns every stored code with its message.
            return LocalDatabaseAccess.SQLiteConn.Table<IsoErrorsModel>().ToList();
        }
    }
}

/*
 * Keeps a lookup table in mensagens that maps message ids to message text.
 */
using MelsaBex.DAO;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace MelsaBex.Model
{
    [Table("mensagens")]
    public class MensagensModel
    {
        /// <summary>
        /// MsgId is the primary key that GetMsgById looks up, so each id holds one message.
        /// </summary>
        [PrimaryKey] public int MsgId { get; set; }
        public string MsgDesc { get; set; }

        public void CreateTable()
        {
            LocalDatabaseAccess.SQLiteConn.CreateTable<MensagensModel>();
        }

        public bool Save(MensagensModel msg)
        {
            // Saving an id that is already stored makes the insert throw rather than return false.
            return (LocalDatabaseAccess.SQLiteConn.Insert(msg) > 0);
        }

        /// <summary>
        /// Null when the code is not in the table.
        /// </summary>
        public string GetMsgById(int id)
        {
            return LocalDatabaseAccess.SQLiteConn.Find<MensagensModel>(id)?.MsgDesc;
        }

        public List<MensagensModel> GetAll()
        {
            // Returns every message with its id, in no set order.
            return LocalDatabaseAccess.SQLiteConn.Table<MensagensModel>().ToList();
        }
    }
}

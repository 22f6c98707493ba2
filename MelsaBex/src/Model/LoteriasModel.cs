/*
 * Maps each lottery's schedule, type and limit into the loterias table. Lotteries can be inserted,
 * updated by Id, and read as all rows, by type or by a single Id. The two enums hold fixed integer
 * codes for toast modes and for the ways a lottery is sent.
 */
using MelsaBex.DAO;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace MelsaBex.Model
{
    [Table("loterias")]
    public class LoteriasModel
    {
        /// <summary>
        /// Id is the primary key that Update matches on and Get filters by.
        /// </summary>
        [PrimaryKey] public int Id { get; set; }
        public string Desc { get; set; }
        /// <summary>
        /// One flag per weekday, Sunday through Saturday.
        /// </summary>
        public bool Sun { get; set; }
        public bool Mon { get; set; }
        public bool Tue { get; set; }
        public bool Wed { get; set; }
        public bool Thu { get; set; }
        public bool Fri { get; set; }
        public bool Sat { get; set; }
        /// <summary>
        /// Hour and Minute are kept as text, not numbers.
        /// </summary>
        public string Hour { get; set; }
        public string Minute { get; set; }
        public int Type { get; set; }
        public int MaxPlace { get; set; }

        /// <summary>
        /// Explicit values keep each member's integer fixed even if the members are reordered.
        /// </summary>
        public enum ToastTypeEnum
        {
            TOAST_NONE = 0,
            TOAST_AUTO = 1,
            TOAST_MANUAL = 2
        }

        /// <summary>
        /// As with the toast modes, each sending mode keeps a fixed integer code.
        /// </summary>
        public enum LotterySendTypeEnum
        {
            SEND_NORMAL = 0,
            SEND_COMBINED = 1,
            SEND_MANY_GROUPS = 2,
            SEND_ONE_GAME = 3
        }

        public void CreateTable()
        {
            LocalDatabaseAccess.SQLiteConn.CreateTable<LoteriasModel>();
        }

        public void Update(LoteriasModel lot)
        {
            // Writes by Id, so a lottery that was never saved is not inserted here; Save must come
            // first.
            LocalDatabaseAccess.SQLiteConn.Update(lot);
        }

        public bool Save(LoteriasModel lot)
        {
            return (LocalDatabaseAccess.SQLiteConn.Insert(lot) > 0);
        }

        public List<LoteriasModel> GetAll()
        {
            return LocalDatabaseAccess.SQLiteConn.Table<LoteriasModel>().ToList();
        }

        public List<LoteriasModel> GetAllByType(int type)
        {
            // sqlite-net turns the Where into a SQL filter on Type, so only matching rows are
            // loaded; a type with no lotteries gives an empty list.
            return LocalDatabaseAccess.SQLiteConn.Table<LoteriasModel>().Where(x => x.Type == type).ToList();
        }

        /// <summary>
        /// Returns null when no lottery has this Id.
        /// </summary>
        public LoteriasModel Get(int id)
        {
            // Since Id is the primary key, the filter matches at most one row.
            return LocalDatabaseAccess.SQLiteConn.Table<LoteriasModel>().Where(x => x.Id == id).FirstOrDefault();
        }
    }
}

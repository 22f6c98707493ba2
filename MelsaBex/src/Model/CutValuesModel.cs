/*
 * Stores cut values per lottery in the cutvalues table, appending rows and reading them all back.
 */
using MelsaBex.DAO;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace MelsaBex.Model
{
    /// <summary>
    /// The class has no primary key, so rows may repeat and sqlite-net's key-based Update and Find
    /// can't target one.
    /// </summary>
    [Table("cutvalues")]
    class CutValuesModel
    {
        public string Type { get; set; }
        public string Val_Type { get; set; }
        public string Value { get; set; }
        public string Percent { get; set; }
        public int Lotery_id { get; set; }

        public void CreateTable()
        {
            LocalDatabaseAccess.SQLiteConn.CreateTable<CutValuesModel>();
        }

        public bool Save(CutValuesModel value)
        {
            return (LocalDatabaseAccess.SQLiteConn.Insert(value) > 0);
        }

        public List<CutValuesModel> GetAll()
        {
            // Returns every row in no set order; any filtering by Lotery_id happens after loading.
            return LocalDatabaseAccess.SQLiteConn.Table<CutValuesModel>().ToList();
        }
    }
}

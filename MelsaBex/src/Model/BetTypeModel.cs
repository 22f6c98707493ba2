/*
 * Maps the betType SQLite table with create, insert and read-all operations on
 * LocalDatabaseAccess's shared connection; Save reports true when Insert returns a positive row
 * count.
 */
using MelsaBex.DAO;
using SQLite;

namespace MelsaBex.Model;

[Table("betType")]
public class BetTypeModel
{
    public int BetTypeId { get; set; }
    
    public String Desc { get; set; }
    
    public String Msg01 { get; set; }
    
    public String Msg02 { get; set; }

    public void CreateTable()
    {
        LocalDatabaseAccess.SQLiteConn.CreateTable<BetTypeModel>();
    }

    public bool Save(BetTypeModel value)
    {
        return LocalDatabaseAccess.SQLiteConn.Insert(value) > 0;
    }

    public List<BetTypeModel> GetAll()
    {
        return LocalDatabaseAccess.SQLiteConn.Table<BetTypeModel>().ToList();
    }
}

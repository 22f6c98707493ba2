/*
 * Maps rows of the aceitos SQLite table and reads and writes them through LocalDatabaseAccess's
 * shared connection, and the table must exist first, which CreateTable ensures.
 */
using MelsaBex.DAO;
using SQLite;

namespace MelsaBex.Model;

[Table("aceitos")]
internal class AceitosModel
{
    public int IdModality { get; set; }
    
    public int MaxAccepted { get; set; }
    
    public int Multiply { get; set; }

    public void CreateTable()
    {
        LocalDatabaseAccess.SQLiteConn.CreateTable<AceitosModel>();
    }
    
    public bool Save(AceitosModel value)
    {
        return LocalDatabaseAccess.SQLiteConn.Insert(value) > 0;
    }
    
    public List<AceitosModel> GetAll()
    {
        return LocalDatabaseAccess.SQLiteConn.Table<AceitosModel>().ToList();
    }
    
    public List<AceitosModel> GetByMod(int id)
    {
        return LocalDatabaseAccess.SQLiteConn
            .Query<AceitosModel>("SELECT * FROM aceitos WHERE IdModality=?", id).ToList();
    }
    
    /// <summary>
    /// Returns Multiply from the first row with the given IdModality; when no such row exists,
    /// First throws InvalidOperationException.
    /// </summary>
    public int GetMultiplyById(int id)
    {
        return LocalDatabaseAccess.SQLiteConn.Table<AceitosModel>()
            .Where(x => x.IdModality == id)
            .Select(x => x.Multiply).First();
    }
}

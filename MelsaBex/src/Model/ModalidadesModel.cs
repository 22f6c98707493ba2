using MelsaBex.DAO;
using SQLite;

namespace MelsaBex.Model;

/// <summary>
/// Bet modalities sent by the host at set-up. MinGroup, MaxGroup and MaxBet are kept as text because
/// the screens int.Parse them; MinLength/MaxLength are the digit counts of one number.
/// </summary>
[Table("modalidades")]
public class ModalidadesModel
{
    [PrimaryKey] public int Id { get; set; }

    public string Abrev { get; set; }

    public string Desc { get; set; }

    /// <summary>
    /// Fewest numbers in one group.
    /// </summary>
    public string MinGroup { get; set; }

    /// <summary>
    /// Most numbers in one group.
    /// </summary>
    public string MaxGroup { get; set; }

    /// <summary>
    /// Most numbers (or groups) in one bet.
    /// </summary>
    public string MaxBet { get; set; }

    public int MinLength { get; set; }

    public int MaxLength { get; set; }

    /// <summary>
    /// How MaxAccepted is applied: "1" whole amount, "2" per number and per position, other per number.
    /// </summary>
    public string AcceptType { get; set; }

    /// <summary>
    /// "yes" when the stake may be split between the numbers.
    /// </summary>
    public string SplitValue { get; set; }

    /// <summary>
    /// "no" refuses a number already in the open group.
    /// </summary>
    public string AllowRepeat { get; set; }

    public void CreateTable()
    {
        LocalDatabaseAccess.SQLiteConn.CreateTable<ModalidadesModel>();
    }

    public bool Save(ModalidadesModel value)
    {
        return LocalDatabaseAccess.SQLiteConn.Insert(value) > 0;
    }

    public List<ModalidadesModel> GetAll()
    {
        return LocalDatabaseAccess.SQLiteConn.Table<ModalidadesModel>().ToList();
    }

    /// <summary>
    /// Returns null when no modality has this Id.
    /// </summary>
    public ModalidadesModel Get(int id)
    {
        return LocalDatabaseAccess.SQLiteConn.Find<ModalidadesModel>(id);
    }
}

using MelsaBex.DAO;
using SQLite;

namespace MelsaBex.Model;

/// <summary>
/// A special modality: a modality (ModId) played on a fixed colocação range, with the range and
/// modality of its vale. AddVale "yes" adds the half-stake vale automatically.
/// </summary>
[Table("specialmod")]
public class SpecialModModel
{
    [PrimaryKey] public int Id { get; set; }

    /// <summary>
    /// Id of the modality in modalidades.
    /// </summary>
    public int ModId { get; set; }

    public string Desc { get; set; }

    public int ColIni { get; set; }

    public int ColFin { get; set; }

    /// <summary>
    /// Extended last colocação; a nonzero value takes the place of ColFin.
    /// </summary>
    public int ColExt { get; set; }

    public int ValeColIni { get; set; }

    public int ValeColFin { get; set; }

    public int ValeColExt { get; set; }

    /// <summary>
    /// Id of the vale's modality; an unknown id falls back to the bet's own modality.
    /// </summary>
    public int ValeMod { get; set; }

    public string AddVale { get; set; }

    public void CreateTable()
    {
        LocalDatabaseAccess.SQLiteConn.CreateTable<SpecialModModel>();
    }

    public bool Save(SpecialModModel value)
    {
        return LocalDatabaseAccess.SQLiteConn.Insert(value) > 0;
    }

    public List<SpecialModModel> GetAll()
    {
        return LocalDatabaseAccess.SQLiteConn.Table<SpecialModModel>().ToList();
    }

    /// <summary>
    /// The special modalities of one modality, or an empty list.
    /// </summary>
    public List<SpecialModModel> GetByMod(int modId)
    {
        return LocalDatabaseAccess.SQLiteConn.Table<SpecialModModel>().Where(x => x.ModId == modId).ToList();
    }
}

/*
 * Reads per-modality acceptance limits together with each modality's abbreviation.
 */
using System.Collections.Generic;
using MelsaBex.DAO;

namespace MelsaBex.Model
{
    class LimitesModel
    {
        public int IdModality { get; set; }
        public int MaxAccepted { get; set; }
        public int Multiply { get; set; }
        public string Abrev { get; set; } = "";

        public static List<LimitesModel> GetLimitesContent()
        {
            // The inner join drops any aceitos row whose IdModality has no match in modalidades;
            // result columns are mapped onto properties by name.
            return LocalDatabaseAccess.SQLiteConn.Query<LimitesModel>("SELECT a.*, m.Abrev FROM aceitos a INNER JOIN modalidades m ON m.Id = a.IdModality ");
        }
    }
}

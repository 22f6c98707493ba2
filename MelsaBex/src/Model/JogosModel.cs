/*
 * Stores and reads game rows in the "jogos" table through the shared SQLite connection, and
 * CreateTable must run before the other methods.
 */
using MelsaBex.DAO;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace MelsaBex.Model
{
    [Table("jogos")]
    public class JogosModel
    {
        [PrimaryKey] public int JogoId { get; set; }
        public int ModalidadeId { get; set; }
        public int Valor { get; set; }
        public string Colocacao { get; set; }

        public void CreateTable()
        {
            LocalDatabaseAccess.SQLiteConn.CreateTable<JogosModel>();
        }

        public bool Save(JogosModel jogo)
        {
            return (LocalDatabaseAccess.SQLiteConn.Insert(jogo) > 0);
        }

        public List<JogosModel> GetAll()
        {
            return LocalDatabaseAccess.SQLiteConn.Table<JogosModel>().ToList();
        }

        public JogosModel Get(int id)
        {
            // Returns null when no row has this id.
            return LocalDatabaseAccess.SQLiteConn.Find<JogosModel>(id);
        }
    }
}

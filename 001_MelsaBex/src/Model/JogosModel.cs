using MelsaBex.DAO;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace MelsaBex.Model
{
    /// <summary>
    /// No primary key, so Find in Get cannot look rows up by JogoId.
    /// </summary>
    [Table("jogos")]
    public class JogosModel
    {
        public int JogoId { get; set; }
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

        /// <summary>
        /// Find needs a primary key, which this table does not declare.
        /// </summary>
        public JogosModel Get(int id)
        {
            return LocalDatabaseAccess.SQLiteConn.Find<JogosModel>(id);
        }
    }
}

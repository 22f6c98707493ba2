using MelsaBex.Model;

namespace MelsaBex.Config;

/// <summary>
/// The sale in progress: the ticket (Pule), the game being entered (Jogo) and the vale being entered (Vale).
/// </summary>
public class TempStored
{
    public PuleTempStored Pule { get; set; } = new PuleTempStored();
    public JogoTempStored Jogo { get; set; }
    public ValesTempStored Vale { get; set; }
}

/// <summary>
/// A ticket: its games, the draw date and lotteries, and once sold the host's NSU, date (yyMMddHHmmss)
/// and the lines the host has the ticket print (TextoHost).
/// </summary>
public class PuleTempStored
{
    public List<JogoTempStored> Jogos { get; set; } = new List<JogoTempStored>();
    public DateTime DataAposta { get; set; }
    public List<LoteriasModel> Loterias { get; set; } = new List<LoteriasModel>();
    public string NSUHost { get; set; }
    public string DataHora { get; set; }
    public string TextoHost { get; set; }

    /// <summary>
    /// What the ticket costs, in cents: the games and their vales, once for each lottery.
    /// </summary>
    public int Total() => Jogos.Sum(j => j.Valor + j.Vales.Sum(v => v.Valor)) * Loterias.Count;

    public void ClearPule()
    {
        Jogos.Clear();
        Loterias.Clear();
        DataAposta = default;
        NSUHost = null;
        DataHora = null;
        TextoHost = null;
    }
}

/// <summary>One game of a ticket. Valor is in cents.</summary>
public class JogoTempStored
{
    public int JogoId { get; set; }
    public string JogoN { get; set; }
    public ModalidadesModel Modalidade { get; set; }
    public SpecialModModel SpecialMod { get; set; }
    public string Colocacao { get; set; }
    public EmdType Emd { get; set; }
    public List<string> NumberOnGrid { get; set; } = new List<string>();
    public int Valor { get; set; }
    public List<ValesTempStored> Vales { get; set; } = new List<ValesTempStored>();
}

/// <summary>An add-on bet (vale) of a game. Valor is in cents.</summary>
public class ValesTempStored
{
    public int JogoId { get; set; }
    public int Valor { get; set; }
    public EmdType Emd { get; set; }
    public int ColIni { get; set; }
    public int ColFin { get; set; }
    public int ColExt { get; set; }
    public string ValeColocacao { get; set; }
    public ModalidadesModel ValeMod { get; set; }
}

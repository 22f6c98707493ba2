/*
 * Static helpers for game values: one cleans a typed value string, one checks an amount against a
 * maximum, and one splits a game into itself plus a paired vale entry. AddValeGame halves the
 * game's value, gives the other half to the new vale, copies the vale placement columns, then
 * ColFormat labels both placements. The vale modality falls back to the game's own. Failures are
 * logged and return false or null.
 */
using MelsaBex.Config;
using MelsaBex.Model;
using MelsaBex.Resources.Strings;
using MelsaBex.Shared;

namespace MelsaBex.Services.Valor;

public class ValorService
{
    public static string FormattedStr(string ValorJogo)
    {
        var valorFormat = string.Empty;
        // Drops letters, symbols and whitespace and turns commas into dots, so "R$ 1,50" becomes
        // "1.50".
        foreach (var c in ValorJogo)
            if (!char.IsLetter(c) && !char.IsSymbol(c) && !char.IsWhiteSpace(c))
            {
                if (c == ',')
                    valorFormat += ".";
                else
                    valorFormat += c;
            }

        return valorFormat;
    }

    public static bool IsMaxAccepted(string accepted, int maxAccepted, int amount, int numCount, int colFin,
        int colIni)
    {
        try
        {
            // Integer division truncates; with amount 120, numCount 2, colIni 1 and colFin 5, mode
            // "2" gives 60 / 5 = 12. A zero divisor throws, so the method returns false.
            return accepted switch
            {
                "1" => amount > maxAccepted,
                "2" => (amount / numCount) / (colFin - colIni + 1) > maxAccepted,
                _ => (amount / numCount) > maxAccepted
            };
        }
        catch (Exception e)
        {
            e.WriteError(DebugMessages.Error_VerifyMax);
            return false;
        }
    }

    /// <summary>
    ///     Create a ClassTicket for Vale Game based in the Configuration
    /// </summary>
    /// <param name="dadoJogo"></param>
    /// <returns>Vale Game</returns>
    public static ValesTempStored AddValeGame(TempStored dadoJogo)
    {
        var vale = new ValesTempStored();
        var valeDb = new ModalidadesModel();
        try
        {
            vale.JogoId = dadoJogo.Jogo.JogoId;

            // The vale takes its half before the game is halved; the other order would leave the
            // vale a quarter.
            vale.Valor = dadoJogo.Jogo.Valor / 2;
            dadoJogo.Jogo.Valor = dadoJogo.Jogo.Valor / 2;
            vale.Emd = dadoJogo.Jogo.Emd;

            vale.ColIni = dadoJogo.Jogo.SpecialMod.ValeColIni;
            vale.ColFin = dadoJogo.Jogo.SpecialMod.ValeColFin;
            vale.ColExt = dadoJogo.Jogo.SpecialMod.ValeColExt;

            ColFormat(vale, dadoJogo);

            vale.ValeMod = valeDb.Get(dadoJogo.Jogo.SpecialMod.ValeMod);
            vale.ValeMod ??= dadoJogo.Jogo.Modalidade;

            return vale;
        }
        catch (Exception e)
        {
            e.ReportError(DebugMessages.Error_ProcessVales);
            // The game's value may already be halved when this is reached.
            return null;
        }
    }

    private static void ColFormat(ValesTempStored vale, TempStored dadoJogo)
    {
        // ColIni 1 and ColFin 5 give "1ao5", while equal columns give "1P".
        dadoJogo.Jogo.Colocacao = dadoJogo.Jogo.SpecialMod.ColIni != dadoJogo.Jogo.SpecialMod.ColFin
            ? dadoJogo.Jogo.SpecialMod.ColIni + "ao" + dadoJogo.Jogo.SpecialMod.ColFin
            : dadoJogo.Jogo.SpecialMod.ColIni + "P";

        vale.ValeColocacao = dadoJogo.Jogo.SpecialMod.ValeColIni != dadoJogo.Jogo.SpecialMod.ValeColFin
            ? dadoJogo.Jogo.SpecialMod.ValeColIni + "ao" + dadoJogo.Jogo.SpecialMod.ValeColFin
            : dadoJogo.Jogo.SpecialMod.ValeColIni + "P";
    }
}

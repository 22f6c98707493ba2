namespace MelsaBex.ViewModel.KeyBoards;

/// <summary>
/// The cash entry: amount in cents, cash type and, on a collector terminal, the seller's code.
/// </summary>
public class ValorCaixaViewModel : ViewModelBase
{
    public static string valorCaixaAux;
    public static int currentCashType;
    public static string vendText;
}

using MelsaBex.Model;

namespace MelsaBex.ViewModel;

/// <summary>
/// The reports page: the lotteries chosen for the results, partial and winners reports.
/// </summary>
public class RelatoriosButtonsViewModel : ViewModelBase
{
    public static List<LoteriasModel> ResultadoList { get; set; } = new List<LoteriasModel>();

    /// <summary>
    /// A winners' ticket read from its QR code (the reports page comes with the reports issue).
    /// </summary>
    public Task ScanQRCodeExec(string qr) => Task.CompletedTask;
}

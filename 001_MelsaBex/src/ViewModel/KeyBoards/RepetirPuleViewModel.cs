namespace MelsaBex.ViewModel.KeyBoards;

/// <summary>
/// Repeats a sold ticket found by its date and NSU.
/// </summary>
public class RepetirPuleViewModel : ViewModelBase
{
    /// <summary>
    /// A ticket read from its QR code (the repeat comes with the repeat issue).
    /// </summary>
    public Task ScanQRCodeExec(string qr) => Task.CompletedTask;
}

using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View.KeyBoards;
using static MelsaBex.App;
using static MelsaBex.Shared.frame;

namespace MelsaBex.ViewModel.KeyBoards;

/// <summary>
/// The terminal's set-up: the initial code names the host (asset config.dat), then the init
/// transaction downloads the tables.
/// </summary>
public class InitialCodeViewModel : ViewModelBase
{
    private string _initialCode;
    private Command _checkCode;
    private Command<string> _numericCommand;
    private Command _clearAllCommand;
    private Command _clearCommand;
    public int MaxLength = 10;

    public string EntryPlaceholder { get; } = DebugMessages.Dialog_EntryCode;

    public string InitialCode
    {
        get => _initialCode;
        set
        {
            _initialCode = value;
            OnPropertyChanged();
        }
    }

    public Command CheckCode => _checkCode ??= new Command(async () => await CheckCodeExec(false), () => IsNotBusy);

    public Command<string> NumericCommand => _numericCommand ??= new Command<string>(number =>
    {
        if ((InitialCode?.Length ?? 0) < MaxLength)
            InitialCode += number;
    });

    public Command ClearAllCommand => _clearAllCommand ??= new Command(() => InitialCode = null);

    public Command ClearCommand => _clearCommand ??= new Command(() =>
    {
        if (!string.IsNullOrEmpty(InitialCode))
            InitialCode = InitialCode[..^1];
    });

    /// <summary>
    /// Points the config at the host of the code. Silent: the stored code, no message and no init (the
    /// table refresh runs the init itself). Otherwise the typed code, then the init and the password page.
    /// </summary>
    public async Task CheckCodeExec(bool silent)
    {
        if (IsBusy) return;
        var dialogs = DependencyService.Get<IUserDialogs>();
        try
        {
            IsBusy = true;
            CheckCode.ChangeCanExecute();
            var code = silent ? config.InitialCode : InitialCode;
            var host = FindHost(code);
            if (host == null)
            {
                if (!silent)
                    dialogs.SnackbarShow(DebugMessages.Dialog_CodNotFound, 3);
                return;
            }
            config.InitialCode = code;
            config.PrimaryHost = host[1];
            config.HostPort = host[2];
            config.BackupHost = host.Length > 3 ? host[3] : null;
            config.Update(config);
            Helper.TranslateHostIp();
            if (silent)
                return;

            var ok = await frame.TrnWithProgress(config.Collector ? TrnTypeEnum.TRN_TYPE_INIT_COLLECTOR : TrnTypeEnum.TRN_TYPE_INIT, Consts.CONNECTIONSERVER);
            if (!ok)
            {
                // Not set up: the next start asks for the code again.
                config.PrimaryHost = null;
                config.Update(config);
                return;
            }
            ProcessMessages();
            var nav = Application.Current.MainPage.Navigation;
            await nav.PushAsync(new PasswordKeyboardPage());
            nav.RemovePage(nav.NavigationStack[0]);
        }
        catch (Exception ex)
        {
            LogMessages.ReportError(ex, DebugMessages.Error_CodePage);
            if (!silent)
                dialogs.SnackbarShow(DebugMessages.Dialog_CodePageConn, 3);
        }
        finally
        {
            IsBusy = false;
            CheckCode.ChangeCanExecute();
            InitialCode = null;
        }
    }

    /// <summary>
    /// The line "code;host;port;backupHost" of config.dat for the code, split, or null.
    /// </summary>
    private static string[] FindHost(string code)
    {
        if (string.IsNullOrEmpty(code))
            return null;
        using var reader = new StreamReader(DependencyService.Get<IFileConfigManager>().GetFileConfig());
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            var parts = line.Trim().Split(';');
            if (parts.Length >= 3 && parts[0] == code)
                return parts;
        }
        return null;
    }
}

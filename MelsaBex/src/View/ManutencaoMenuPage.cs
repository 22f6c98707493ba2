/*
 * Builds the maintenance menu's six buttons and holds static actions that its entries lead to:
 * rerunning the set-up transaction, testing the host connection, and building a page of version
 * and terminal details. Init chooses the collector's set-up when config.Collector is set, then
 * calls ProcessMessages.
 */
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Services.Connection;
using MelsaBex.Shared;
using MelsaBex.ViewModel;
using static MelsaBex.App;
using static MelsaBex.Shared.frame;

namespace MelsaBex.View;

/// <summary>
/// The maintenance menu: set-up again, connection test, version, printer, table refresh and app update.
/// </summary>
public class ManutencaoMenuPage : ContentPage
{
    public ManutencaoMenuPage()
    {
        Title = StringMessages.Title_Manutencao;
        var list = new List<(string texto, string icone, string parametro)>
        {
            (msg.GetValueOrDefault(EnumOf(MSGS.INICIALIZACAO)), "inicializacaoIcon.png", "inicializacao"),
            (msg.GetValueOrDefault(EnumOf(MSGS.TESTE_CONEXAO)), "conexaoIcon.png", "testeconexao"),
            (msg.GetValueOrDefault(EnumOf(MSGS.VERSAO)), "versaoIcon.png", "versao"),
            (msg.GetValueOrDefault(EnumOf(MSGS.IMPRESSORA)), "impressoraIcon.png", "impressora"),
            (msg.GetValueOrDefault(EnumOf(MSGS.ATUALIZAR_TABELAS)), "updateTableIcon.png", "atualizartabelas"),
            (msg.GetValueOrDefault(EnumOf(MSGS.ATUALIZAR_APP)), "updateAppIcon.png", "atualizarapp"),
        };
        Content = new Helper().CreateButton(list, true);
        BindingContext = new ViewModelBase();
    }

    protected override void OnAppearing()
    {
        // Re-enabled on each appearance, so the menu takes taps again when the user returns to it.
        Content.IsEnabled = true;
        base.OnAppearing();
    }

    /// <summary>Runs the terminal's set-up transaction again, with its progress shown.</summary>
    public static async Task Init()
    {
        // A collector terminal has its own set-up transaction; the progress text is
        // Consts.CONNECTIONSERVER.
        await TrnWithProgress(config.Collector ? TrnTypeEnum.TRN_TYPE_INIT_COLLECTOR : TrnTypeEnum.TRN_TYPE_INIT, Consts.CONNECTIONSERVER);
        // Runs after the transaction whatever its result, since the awaited value is not checked.
        ProcessMessages();
    }

    /// <summary>Connects to the host; the connection's own errors show when it does not answer.</summary>
    public static async Task TestConnection()
    {
        // Only a successful connection shows a message here; a false result adds nothing.
        if (await new SocketConnection().ConnectToServer(Helper.ipAddress1))
            DependencyService.Get<IUserDialogs>().SnackbarShow(msg.GetValueOrDefault(EnumOf(MSGS.ACESSO_REDE_OK)), 1);
    }

    /// <summary>The app version and what identifies this terminal.</summary>
    public static Page VersionPage()
    {
        var device = DependencyService.Get<IDeviceInfoService>();
        // Each line is a label and its value. TerminalId and IdentCode share one line, separated
        // by a slash, and the install date comes from GetLinkerTime, shown as day/month/year.
        var lines = new[]
        {
            $"{StringMessages.Title_Versao}: {device.GetVersion()}",
            $"{StringMessages.Lbl_CodInit}: {config.InitialCode}",
            $"{StringMessages.Lbl_CodSec}: {config.TerminalId} / {config.IdentCode}",
            $"S/N: {device.GetSerialN()}",
            $"{StringMessages.Lbl_DataInstalacao}: {device.GetLinkerTime():dd/MM/yyyy}",
        };
        var layout = new VerticalStackLayout { Padding = 20, Spacing = 10 };
        foreach (var line in lines)
            layout.Children.Add(new Label { Text = line, FontAttributes = FontAttributes.Bold });
        return new ContentPage { Title = StringMessages.Title_Versao, Content = layout };
    }
}

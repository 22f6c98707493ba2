using System.Net;
using MelsaBex.Services;
using MelsaBex.View;
using MelsaBex.View.KeyBoards;

namespace MelsaBex.Shared;

/// <summary>
/// Helpers shared by the pages: the host addresses, the menus and the messenger probe.
/// </summary>
public class Helper
{
    public static IPAddress ipAddress1;
    public static IPAddress ipAddress2;

    /// <summary>
    /// Resolves the primary and backup hosts of the config; the backup falls back to the primary. Never throws.
    /// </summary>
    public static void TranslateHostIp()
    {
        ipAddress1 = Resolve(frame.config?.PrimaryHost);
        ipAddress2 = Resolve(frame.config?.BackupHost) ?? ipAddress1;
    }

    private static IPAddress Resolve(string host)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(host))
                return null;
            return IPAddress.TryParse(host, out var ip) ? ip : Dns.GetHostAddresses(host).FirstOrDefault();
        }
        catch (Exception ex)
        {
            LogMessages.WriteError(ex, host);
            return null;
        }
    }

    /// <summary>
    /// "whatsapp" or "whatsappBusiness" for the messenger installed (the regular one first), else "".
    /// </summary>
    public static string CheckWhatsapp()
    {
        var pm = Android.App.Application.Context.PackageManager;
        foreach (var (package, name) in new[] { ("com.whatsapp", "whatsapp"), ("com.whatsapp.w4b", "whatsappBusiness") })
        {
            try
            {
                pm.GetPackageInfo(package, 0);
                return name;
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException)
            {
            }
        }
        return "";
    }

    /// <summary>
    /// The pages that the menu entries open, by their parameter.
    /// </summary>
    private static readonly Dictionary<string, Func<Page>> menuPages = new()
    {
        ["jogos"] = () => new JogosMenuPage(),
        ["emissaodepule"] = () =>
        {
            JogosMenuPage.ResetData();
            return new ModalidadePage(JogosMenuPage.DadosTempStored);
        },
        ["caixa"] = () => new CaixaMenuPage(),
        ["entrada"] = () => CaixaMenuPage.Next(1),
        ["saida"] = () => CaixaMenuPage.Next(2),
        ["cobranca"] = () => CaixaMenuPage.Next(3),
        ["pagamento"] = () => CaixaMenuPage.Next(4),
        ["pagtohaver"] = () => CaixaMenuPage.Next(5),
        ["cobrancadeve"] = () => CaixaMenuPage.Next(6),
        ["cartoes"] = () => new CartoesMenuPage(),
        ["ativarcartao"] = () => new View.KeyBoards.Card.CartaoPage("cardNumber", "ativarcartao"),
        ["recarregarcartao"] = () => new View.KeyBoards.Card.CartaoPage("cardNumber", "recarregarcartao"),
        ["resgatecartao"] = () => new View.KeyBoards.Card.CartaoPage("cardNumber", "resgatecartao"),
        ["trocarsenhacartao"] = () => new View.KeyBoards.Card.CartaoPage("cardNumber", "trocarsenhacartao"),
        ["manutencao"] = () => frame.config.Collector ? new ManutencaoCollectorPage() : new ManutencaoMenuPage(),
        ["versao"] = ManutencaoMenuPage.VersionPage,
        ["impressora"] = () => new SelecionarImpressoraPage(),
        ["repetirpule"] = () => new RepetirPulePage(),
        ["estornodepule"] = () => new EstornoPulePage(),
        ["relatorios"] = () => new RelatoriosPage(),
    };

    /// <summary>
    /// The menu entries that run a task (which may open its own pages), by their parameter.
    /// </summary>
    private static readonly Dictionary<string, Func<Task>> menuActions = new()
    {
        ["inicializacao"] = ManutencaoMenuPage.Init,
        ["testeconexao"] = ManutencaoMenuPage.TestConnection,
        ["atualizartabelas"] = () => new frame().ForceUpdateTables(),
        ["atualizarapp"] = () => DependencyService.Get<IFileConfigManager>().UpdateApp(),
        ["reenviarpule"] = ImprimirPage.Resend,
        ["reimpressao"] = ImprimirPage.Reprint,
    };

    /// <summary>
    /// Builds a menu: one button per entry (text, icon, parameter), in a scrollable list, or two per row when
    /// asGrid. A tap disables the menu (the page enables it again when it reappears) and opens the entry's page.
    /// </summary>
    public Microsoft.Maui.Controls.View CreateButton(List<(string texto, string icone, string parametro)> list, bool asGrid)
    {
        var layout = new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap, Padding = 8 };
        var menu = new ScrollView { Content = layout };
        foreach (var (texto, icone, parametro) in list)
        {
            var button = new Button
            {
                Text = texto,
                ImageSource = icone,
                Style = (Style)Application.Current.Resources["btnMenu"],
            };
            FlexLayout.SetBasis(button, new Microsoft.Maui.Layouts.FlexBasis(asGrid ? 0.5f : 1f, true));
            button.Clicked += async (s, e) =>
            {
                menu.IsEnabled = false;
                if (!await OpenMenuEntry(parametro))
                    menu.IsEnabled = true;
            };
            layout.Children.Add(button);
        }
        return menu;
    }

    /// <summary>
    /// Runs a menu entry; false when it opened no page.
    /// </summary>
    private static async Task<bool> OpenMenuEntry(string parametro)
    {
        if (parametro == "sair")
        {
            var nav = Application.Current.MainPage.Navigation;
            await nav.PushAsync(new PasswordKeyboardPage());
            foreach (var page in nav.NavigationStack.Where(p => p is not PasswordKeyboardPage).ToList())
                nav.RemovePage(page);
            return true;
        }
        if (menuActions.TryGetValue(parametro, out var action))
        {
            await action();
            return false;
        }
        if (!menuPages.TryGetValue(parametro, out var create))
            return false;
        await SafeNavigation.PushAsync(create());
        return true;
    }

    /// <summary>
    /// After the printer model is saved: a Positivo terminal connects to its built-in printer (ImpressoraPage does it);
    /// every other model prints through the saved Bluetooth device, so it picks one of the paired devices.
    /// </summary>
    public async Task ResolvePrinterSelection()
    {
        if (Model.PrinterModelExtensions.IsPositivoPrinter(frame.config.ModelDevice))
            await SafeNavigation.PushAsync(new ImpressoraPage());
        else
            await SafeNavigation.PushAsync(new ImpressoraPage(await DependencyService.Get<IPrinterService>().ListPrintersAsync()));
    }

    /// <summary>
    /// The games already on the ticket, each with its vales on lines of their own (the sale pages' panel).
    /// </summary>
    public static string GetDetalheJogo(Config.TempStored dados) =>
        string.Join("\n", dados.Pule.Jogos.Select(j => Words(j.JogoN + ":", j.Modalidade.Abrev, j.Colocacao, Utils.GetEmd(j.Emd),
                string.Join(", ", j.NumberOnGrid), (j.Valor / 100m).ToString("C2"))
            + string.Concat(j.Vales.Select(v => "\n" + Words("V -", v.ValeMod.Abrev, v.ValeColocacao, Utils.GetEmd(v.Emd), (v.Valor / 100m).ToString("C2"))))));

    /// <summary>
    /// The parts that are not empty, separated by a space.
    /// </summary>
    public static string Words(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));

    /// <summary>
    /// Caps the typed digits of a stake in cents at max and gives them with their money text: ("1234", "R$ 12,34").
    /// </summary>
    public static (string, string) VerifyMaxLength(string digits, int max)
    {
        if (digits.Length > max)
            digits = digits[..max];
        return (digits, decimal.Parse((int.Parse(digits) / 100d).ToString()).ToString("C2"));
    }

    /// <summary>
    /// Removes the pages between the last page of this type and the page on top. It runs after the navigation
    /// already queued on the main thread, so a page pushed just before is the one left on top.
    /// </summary>
    public static void ReturnTo(string pageTypeName) => MainThread.BeginInvokeOnMainThread(() =>
    {
        var nav = Application.Current.MainPage.Navigation;
        var stack = nav.NavigationStack.ToList();
        var index = stack.FindLastIndex(p => p.GetType().Name == pageTypeName);
        if (index < 0)
            return;
        foreach (var page in stack.Skip(index + 1).SkipLast(1))
            nav.RemovePage(page);
    });
}

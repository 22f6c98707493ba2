using System.Net;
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
        if (!menuPages.TryGetValue(parametro, out var create))
            return false;
        await SafeNavigation.PushAsync(create());
        return true;
    }
}

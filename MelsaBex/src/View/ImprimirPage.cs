using System.Globalization;
using System.Runtime.InteropServices;
using MelsaBex.Config;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.ViewModel;
using Newtonsoft.Json;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;
using ZXing;
using ZXing.QrCode;
using static MelsaBex.App;

namespace MelsaBex.View;

/// <summary>
/// The preview of a sold ticket (PREVIEW_GAME): print it or share it, then the sale is confirmed, saved as the
/// last poule and the sale ends on the menu it started from. Back does what the preview offers (Utils).
/// A copy of a ticket (a title given: reprint, resend) and the other previews (a receipt's text: cancel, cash,
/// reports) are printed `copias` times or shared, then `depois` runs and the flow ends on its menu.
/// </summary>
public class ImprimirPage : ContentPage
{
    private readonly TempStored dados;
    private readonly int copias = 1;
    private readonly Func<Task> depois;
    private readonly Utils utils = new();
    private readonly Button btnImprimir, btnWhatsapp;
    private readonly SKBitmap bmp;
    private readonly int yIndex;
    private readonly SKCanvasView canvasView;

    /// <summary>
    /// The ticket of a sale; with a title (REIMPRESSAO_TICKET, ...) a copy of a saved ticket, with no transaction.
    /// </summary>
    public ImprimirPage(TempStored dados, string titulo = null) : this(DrawTicket(dados.Pule, titulo))
    {
        if (titulo == null)
            this.dados = dados;
    }

    /// <summary>
    /// A receipt or report: the title of its type and the lines of `texto` ('\n'-separated), printed `copias` times.
    /// </summary>
    public ImprimirPage(Utils.PreviewTypeEnum type, string texto, int copias = 1, Func<Task> depois = null)
        : this(Draw((Line, Rule, _) =>
        {
            Line(msg.GetValueOrDefault(EnumOf(type switch
            {
                Utils.PreviewTypeEnum.PREVIEW_CANCEL => MSGS.CANCELAMENTO_PULE,
                Utils.PreviewTypeEnum.PREVIEW_LANC => MSGS.LANCAMENTO,
                Utils.PreviewTypeEnum.PREVIEW_REPORTS => MSGS.RELATORIOS,
                _ => MSGS.COMPROVANTE,
            })) ?? "", true);
            Rule();
            foreach (var text in (texto ?? "").Split('\n'))
                Line(text.TrimEnd('\r'), false);
            Rule();
        }))
    {
        this.copias = copias;
        this.depois = depois;
    }

    private ImprimirPage((SKBitmap bmp, int yIndex) drawn)
    {
        (bmp, yIndex) = drawn;
        Title = StringMessages.Title_Impressao;
        NavigationPage.SetHasBackButton(this, false);
        canvasView = new SKCanvasView { WidthRequest = bmp.Width + 40, HeightRequest = yIndex + 40 };
        canvasView.PaintSurface += (s, e) => utils.OnCanvasViewPaintSurface(e, bmp);
        btnImprimir = new Button { Text = StringMessages.Btn_Imprimir, BackgroundColor = (Color)Application.Current.Resources["Print"] };
        btnWhatsapp = new Button { Text = StringMessages.Btn_Whatsapp, BackgroundColor = (Color)Application.Current.Resources["Whatsapp"] };
        btnImprimir.Clicked += async (s, e) => await Print();
        btnWhatsapp.Clicked += async (s, e) => await Share();
        Utils.BtnEnabled = utils.EnableDisableButtons(btnWhatsapp, btnImprimir);
        Content = new VerticalStackLayout
        {
            Padding = 5,
            Children = { new ScrollView { Content = canvasView, HeightRequest = 900 }, btnImprimir, btnWhatsapp },
        };
        BindingContext = new ViewModelBase();
    }

    protected override void OnAppearing()
    {
        Utils.IsPreview = true;
        canvasView.InvalidateSurface();
        base.OnAppearing();
    }

    protected override bool OnBackButtonPressed()
    {
        if (btnImprimir.IsEnabled || btnWhatsapp.IsEnabled)
            utils.OnBackButtonPressed(() => _ = Share(), () => _ = Print());
        return true;
    }

    private async Task Print()
    {
        try
        {
            utils.DisableButtons(btnImprimir, btnWhatsapp);
            if (await DependencyService.Get<IPrinterService>().ProcessPrint(bmp, bmp.Height, yIndex, Consts.PRINT, copias))
                await Done();
            else
                Utils.BtnEnabled = utils.EnableDisableButtons(btnWhatsapp, btnImprimir);
        }
        catch (Exception ex)
        {
            LogMessages.ReportError(ex, DebugMessages.Error_BtnPreview);
            Utils.BtnEnabled = utils.EnableDisableButtons(btnWhatsapp, btnImprimir);
        }
    }

    private async Task Share()
    {
        try
        {
            utils.DisableButtons(btnImprimir, btnWhatsapp);
            await DependencyService.Get<IPrinterService>().ProcessWhatsapp(frame.config.wppTypeToSend, yIndex, bmp, bmp.Height, "");
            await Done();
        }
        catch (Exception ex)
        {
            LogMessages.ReportError(ex, DebugMessages.Error_BtnWhats);
            Utils.BtnEnabled = utils.EnableDisableButtons(btnWhatsapp, btnImprimir);
        }
    }

    /// <summary>
    /// A sale: SALE_CONFIRM, then the ticket is the last poule (kept even when the confirmation fails, so it can
    /// be sent again) and the sale data is cleared. Any preview: `depois`, then the menu the flow started from.
    /// </summary>
    private async Task Done()
    {
        if (dados != null)
        {
            var confirmed = await frame.TrnWithProgress(frame.TrnTypeEnum.TRN_TYPE_SALE_CONFIRM, msg.GetValueOrDefault(EnumOf(MSGS.CONFIRMANDO_JOGO)));
            if (!confirmed)
                DependencyService.Get<IUserDialogs>().SnackbarShow(msg.GetValueOrDefault(EnumOf(MSGS.PULE_PENDENTE)), 3);
            DependencyService.Get<IFileConfigManager>().SavePoule(JsonConvert.SerializeObject(dados.Pule));
            JogosMenuPage.ResetData();
        }
        if (depois != null)
            await depois();
        Utils.IsPreview = false;
        var stack = Navigation.NavigationStack.ToList();
        var menu = stack.FindLastIndex(stack.Count - 2, p => p.GetType().Name.Contains("Menu") || p.GetType().Name.StartsWith("Relatorio"));
        foreach (var page in stack.Skip(menu + 1).SkipLast(1))
            Navigation.RemovePage(page);
        await Navigation.PopAsync();
    }

    /// <summary>
    /// Reprint: the last ticket again, titled REIMPRESSAO_TICKET, with no transaction.
    /// </summary>
    public static Task Reprint()
    {
        if (LastPoule() is not { } pule)
        {
            DependencyService.Get<IUserDialogs>().SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.SEM_DADOS_IMPRESSAO)), 3);
            return Task.CompletedTask;
        }
        return SafeNavigation.PushAsync(new ImprimirPage(new TempStored { Pule = pule }, msg.GetValueOrDefault(EnumOf(MSGS.REIMPRESSAO_TICKET))));
    }

    /// <summary>
    /// Resend: the last ticket's SALE_CONFIRM again (the one a failed confirmation left pending), then its ticket.
    /// </summary>
    public static async Task Resend()
    {
        var dialogs = DependencyService.Get<IUserDialogs>();
        if (LastPoule() is not { } pule)
        {
            dialogs.SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.NENHUM_JOGO_REENVIAR)), 3);
            return;
        }
        var alert = DependencyService.Get<IDynamicAlertService>();
        await alert.Show(msg.GetValueOrDefault(EnumOf(MSGS.CONFIRMANDO_JOGO)));
        var sale = JogosMenuPage.DadosTempStored.Pule;
        JogosMenuPage.DadosTempStored.Pule = pule;
        bool confirmed;
        using (var trn = new frame())
            confirmed = await trn.TrnInit(frame.TrnTypeEnum.TRN_TYPE_SALE_CONFIRM);
        JogosMenuPage.DadosTempStored.Pule = sale;
        alert.Dismiss();
        if (!confirmed)
            return;
        dialogs.SnackbarShow(msg.GetValueOrDefault(EnumOf(MSGS.JOGO_GRAVADO_OK)), 1);
        await SafeNavigation.PushAsync(new ImprimirPage(new TempStored { Pule = pule }, msg.GetValueOrDefault(EnumOf(MSGS.REENVIAR_PULE))));
    }

    private static PuleTempStored LastPoule() =>
        JsonConvert.DeserializeObject<PuleTempStored>(DependencyService.Get<IFileConfigManager>().GetLastPoule());

    /// <summary>
    /// What the ticket's QR code holds for a repeat (RepetirPuleViewModel.ScanQRCodeExec): config.LinkQrCode, then
    /// Consts.QRCODE_LENGTH digits: the sale's date and time yyMMddHHmmss, its NSU (6), the TerminalId (8), the
    /// IdentCode (15), the draw date yyMMdd and the total in cents (9).
    /// </summary>
    public static string QrCode(PuleTempStored pule) => frame.config.LinkQrCode + pule.DataHora + int.Parse(pule.NSUHost).ToString("D6")
        + (frame.config.TerminalId ?? "").PadLeft(8, '0') + (frame.config.IdentCode ?? "").PadLeft(15, '0')
        + pule.DataAposta.ToString("yyMMdd") + pule.Total().ToString("D9");

    /// <summary>
    /// The ticket: logo and header, the title of a copy, NSU and date, the games with their vales, the lines the
    /// host sent (draw date, lotteries), the total, the QR code a repeat reads and the footer.
    /// </summary>
    private static (SKBitmap, int) DrawTicket(PuleTempStored pule, string titulo) => Draw((Line, Rule, Image) =>
    {
        if (titulo != null)
            Line(titulo, true);
        Line($"{msg.GetValueOrDefault(EnumOf(MSGS.PULE))}: {pule.NSUHost}", true);
        if (DateTime.TryParseExact(pule.DataHora, "yyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var sold))
            Line($"{msg.GetValueOrDefault(EnumOf(MSGS.DATA))}: {sold:dd/MM/yyyy HH:mm:ss}", false);
        Rule();
        foreach (var jogo in pule.Jogos)
        {
            Line(Helper.Words(jogo.JogoN + ":", jogo.Modalidade.Abrev, jogo.Colocacao, Utils.GetEmd(jogo.Emd)), true);
            Line(string.Join(", ", jogo.NumberOnGrid), false);
            Line($"{msg.GetValueOrDefault(EnumOf(MSGS.VALOR))}: {jogo.Valor / 100m:C2}", false);
            foreach (var vale in jogo.Vales)
                Line(Helper.Words("V -", vale.ValeMod.Abrev, vale.ValeColocacao, Utils.GetEmd(vale.Emd), (vale.Valor / 100m).ToString("C2")), false);
        }
        Rule();
        foreach (var text in (pule.TextoHost ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries))
            Line(text, false);
        Line($"{msg.GetValueOrDefault(EnumOf(MSGS.VALOR_TOTAL))}: {pule.Total() / 100m:C2}", true);
        Rule();
        var size = (int)Utils.PVar.screenSize.Width / 2;
        var qr = new BarcodeWriterPixelData
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions { Width = size, Height = size, Margin = 1 },
        }.Write(QrCode(pule));
        using var image = new SKBitmap(new SKImageInfo(qr.Width, qr.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
        Marshal.Copy(qr.Pixels, 0, image.GetPixels(), qr.Pixels.Length);
        Image(image);
    });

    /// <summary>
    /// A preview: logo and header, what `body` draws with Line(text, bold), Rule() and Image(centred bitmap), the
    /// footer. Returns the bitmap cut to what was drawn and its height.
    /// </summary>
    private static (SKBitmap, int) Draw(Action<Action<string, bool>, Action, Action<SKBitmap>> body)
    {
        var utils = new Utils();
        var (titleTextSize, textSize, yIndexSize, fontSize, subFontSize) = utils.GetTextSizes(utils.CheckFontSize().Item1);
        var width = (int)Utils.PVar.screenSize.Width;
        using var page = new SKBitmap(width, Consts.MAX_COUPON);
        var v = new Utils.PVar
        {
            titleTextSize = titleTextSize, textSize = textSize, yIndexSize = yIndexSize, fontSize = fontSize, subFontSize = subFontSize,
            textPaint = new SKPaint { Typeface = Utils.PVar.font, TextSize = textSize, Color = SKColors.Black, IsAntialias = true },
            titleTextPaint = new SKPaint { Typeface = Utils.PVar.boldFont, TextSize = textSize, Color = SKColors.Black, IsAntialias = true },
            bmp = page,
            bitmapCanvas = new SKCanvas(page),
        };
        var canvas = v.bitmapCanvas;
        canvas.Clear(SKColors.White);

        // The header's rule is drawn at the shared PVar.yIndex: below the logo and the header lines.
        var header = utils.PrintHeader();
        var (logoSpace, logo) = utils.CheckPrintLogo(Convert.FromBase64String(Utils.PVar.logo ?? ""), yIndexSize);
        logo?.Dispose();
        float y = textSize;
        Utils.PVar.yIndex = y + logoSpace + 25 * ((header.Length + 29) / 30);
        y = Math.Max(utils.VerifyLogoTrainingAndHeader(v.textPaint, SKColors.Black, canvas, v, y), Utils.PVar.yIndex);

        // A text wider than the ticket goes on as many lines as it needs; an empty one leaves a blank line.
        void Line(string text, bool bold)
        {
            var paint = bold ? v.titleTextPaint : v.textPaint;
            do
            {
                var fits = Math.Min(text.Length, Math.Max(1, (int)paint.BreakText(text, width)));
                if (fits < text.Length && text.LastIndexOf(' ', fits) > 0)
                    fits = text.LastIndexOf(' ', fits) + 1;
                y += utils.DrawText(textSize, text[..fits], 0, y, paint, canvas);
                text = text[fits..];
            }
            while (text.Length > 0);
        }
        void Rule()
        {
            Utils.PVar.yIndex = y - textSize / 2;
            utils.DrawLine(v.textPaint, SKColors.Black, width, v);
            y = Utils.PVar.yIndex;
        }

        void Image(SKBitmap image)
        {
            canvas.DrawBitmap(image, (width - image.Width) / 2, y);
            y += image.Height + textSize;
        }

        body(Line, Rule, Image);
        foreach (var footer in Utils.PVar.footer ?? new())
            Line(footer.FooterDesc ?? "", false);
        canvas.Flush();

        var ticket = new SKBitmap(width, (int)y);
        using (var cut = new SKCanvas(ticket))
            cut.DrawBitmap(page, 0, 0);
        v.textPaint.Dispose();
        v.titleTextPaint.Dispose();
        canvas.Dispose();
        return (ticket, (int)y);
    }
}

using System.Globalization;
using MelsaBex.Config;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.ViewModel;
using Newtonsoft.Json;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;
using static MelsaBex.App;

namespace MelsaBex.View;

/// <summary>
/// The preview of a sold ticket (PREVIEW_GAME): print it or share it, then the sale is confirmed, saved as the
/// last poule and the sale ends on the menu it started from. Back does what the preview offers (Utils).
/// </summary>
public class ImprimirPage : ContentPage
{
    private readonly TempStored dados;
    private readonly Utils utils = new();
    private readonly Button btnImprimir, btnWhatsapp;
    private readonly SKBitmap bmp;
    private readonly int yIndex;
    private readonly SKCanvasView canvasView;

    public ImprimirPage(TempStored dados)
    {
        this.dados = dados;
        Title = StringMessages.Title_Impressao;
        NavigationPage.SetHasBackButton(this, false);
        (bmp, yIndex) = DrawTicket(dados.Pule);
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
            if (await DependencyService.Get<IPrinterService>().ProcessPrint(bmp, bmp.Height, yIndex, Consts.PRINT))
                await Confirm();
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
            await Confirm();
        }
        catch (Exception ex)
        {
            LogMessages.ReportError(ex, DebugMessages.Error_BtnWhats);
            Utils.BtnEnabled = utils.EnableDisableButtons(btnWhatsapp, btnImprimir);
        }
    }

    /// <summary>
    /// SALE_CONFIRM, then the ticket is the last poule (kept even when the confirmation fails, so it can be
    /// sent again), the sale data is cleared and the menu of the sale shows again.
    /// </summary>
    private async Task Confirm()
    {
        var alert = DependencyService.Get<IDynamicAlertService>();
        await alert.Show(msg.GetValueOrDefault(EnumOf(MSGS.CONFIRMANDO_JOGO)));
        using (var trn = new frame())
            await trn.TrnInit(frame.TrnTypeEnum.TRN_TYPE_SALE_CONFIRM);
        alert.Dismiss();
        DependencyService.Get<IFileConfigManager>().SavePoule(JsonConvert.SerializeObject(dados.Pule));
        JogosMenuPage.ResetData();
        Utils.IsPreview = false;
        var stack = Navigation.NavigationStack.ToList();
        foreach (var page in stack.Skip(stack.FindIndex(p => p is ModalidadePage)).SkipLast(1))
            Navigation.RemovePage(page);
        await Navigation.PopAsync();
    }

    /// <summary>
    /// The ticket: logo and header, NSU and date, the games with their vales, the lines the host sent
    /// (draw date, lotteries), the total and the footer. Returns the bitmap cut to what was drawn and its height.
    /// </summary>
    private (SKBitmap, int) DrawTicket(PuleTempStored pule)
    {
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
        y = utils.VerifyLogoTrainingAndHeader(v.textPaint, SKColors.Black, canvas, v, y);

        // A text wider than the ticket goes on as many lines as it needs.
        void Line(string text, SKPaint paint = null)
        {
            paint ??= v.textPaint;
            do
            {
                var fits = Math.Max(1, (int)paint.BreakText(text, width));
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

        Line($"{msg.GetValueOrDefault(EnumOf(MSGS.PULE))}: {pule.NSUHost}", v.titleTextPaint);
        if (DateTime.TryParseExact(pule.DataHora, "yyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var sold))
            Line($"{msg.GetValueOrDefault(EnumOf(MSGS.DATA))}: {sold:dd/MM/yyyy HH:mm:ss}");
        Rule();
        foreach (var jogo in pule.Jogos)
        {
            Line(Helper.Words(jogo.JogoN + ":", jogo.Modalidade.Abrev, jogo.Colocacao, Utils.GetEmd(jogo.Emd)), v.titleTextPaint);
            Line(string.Join(", ", jogo.NumberOnGrid));
            Line($"{msg.GetValueOrDefault(EnumOf(MSGS.VALOR))}: {jogo.Valor / 100m:C2}");
            foreach (var vale in jogo.Vales)
                Line(Helper.Words("V -", vale.ValeMod.Abrev, vale.ValeColocacao, Utils.GetEmd(vale.Emd), (vale.Valor / 100m).ToString("C2")));
        }
        Rule();
        foreach (var text in (pule.TextoHost ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries))
            Line(text);
        Line($"{msg.GetValueOrDefault(EnumOf(MSGS.VALOR_TOTAL))}: {pule.Total() / 100m:C2}", v.titleTextPaint);
        Rule();
        foreach (var footer in Utils.PVar.footer ?? new())
            Line(footer.FooterDesc ?? "");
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

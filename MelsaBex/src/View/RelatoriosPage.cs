/*
 * Builds the reports page in code and binds it to one RelatoriosButtonsViewModel. Each report
 * button sends its transaction type to ReportCommand, and the view model's flags (UsaData,
 * UsaPeriodo, UsaLoterias, UsaPule, Selecionado) show or hide the sections below. The lottery
 * buttons are not bound: each AllowedLots message sent through the weak messenger rebuilds them,
 * so the list follows whatever the last message carried.
 */
using MelsaBex.Model;
using MelsaBex.Resources.Strings;
using MelsaBex.Resources.Styles;
using MelsaBex.Services;
using MelsaBex.ViewModel;
using CommunityToolkit.Mvvm.Messaging;
using static MelsaBex.App;
using static MelsaBex.Shared.frame;

namespace MelsaBex.View;

/// <summary>
/// The reports page: one button per report that the config offers; the report chosen shows the dates it sends and,
/// for the results, partial and winners reports, the lotteries of the date (AllowedLots), then CONCLUIR asks for the
/// copies. A report that sends no date asks for the copies at once.
/// </summary>
public class RelatoriosPage : ContentPage
{
    public RelatoriosPage()
    {
        Title = StringMessages.Title_Relatorios;
        var vm = new RelatoriosButtonsViewModel();
        // Each entry pairs a message key with the transaction type its button sends, and the third
        // item decides whether the button is built at all. Four entries are always on and five
        // read config once, when the page is built, so a config change shows only on a new page.
        var relatorios = new List<(MSGS texto, TrnTypeEnum tipo, bool oferecido)>
        {
            (MSGS.RESULTADOS, TrnTypeEnum.TRN_TYPE_REPORT_RESULTS, true),
            (MSGS.MOV_DIARIO, TrnTypeEnum.TRN_TYPE_REPORT_FULL_TRANS, true),
            (MSGS.FOLHINHA, TrnTypeEnum.TRN_TYPE_REPORT_LEAF, config.UseLeaf),
            (MSGS.FECHAMENTO, TrnTypeEnum.TRN_TYPE_REPORT_SETTLE, config.MenuSettle),
            (MSGS.RESUMO_PARCIAL, TrnTypeEnum.TRN_TYPE_PARTIAL_RESUME, config.MenuPartialResume),
            (MSGS.SALDO_ATUAL, TrnTypeEnum.TRN_TYPE_EXTRACT, true),
            (MSGS.PULE_PREMIADA, TrnTypeEnum.TRN_TYPE_REPORT_WINNERS, config.MenuWinners),
            (MSGS.COBRANCA, TrnTypeEnum.TRN_TYPE_RECEIVING_LIST, config.MenuCollectorReceive),
            (MSGS.MOV_GERAL, TrnTypeEnum.TRN_TYPE_REPORT_GENERAL_TRANS, true),
        };
        var botoes = new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap, Padding = 8 };
        foreach (var (texto, tipo, _) in relatorios.Where(r => r.oferecido))
        {
            var button = new Button
            {
                Text = msg.GetValueOrDefault(EnumOf(texto)),
                ImageSource = "relatorioIcon.png",
                Style = (Style)Application.Current.Resources["btnMenu"],
                Command = vm.ReportCommand,
                CommandParameter = tipo,
            };
            // A relative basis of 0.5 gives each button half the row, so with wrapping the reports
            // sit two to a row; with an odd count the last one stands alone.
            FlexLayout.SetBasis(button, new Microsoft.Maui.Layouts.FlexBasis(0.5f, true));
            botoes.Children.Add(button);
        }

        // Stands in for the lottery buttons when a message brings an empty list. Only the handler
        // below sets its visibility, so until a first message arrives it keeps the default and
        // shows inside its section.
        var semLoterias = new Label { Text = StringMessages.Lbl_SemLot, HorizontalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Bold };
        var loterias = new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap, Padding = 5 };
        // Each AllowedLots message rebuilds the lottery buttons for the date's lotteries, none picked.
        WeakReferenceMessenger.Default.Register<AllowedLots>(this, (_, message) =>
        {
            // Clearing first keeps the buttons of an earlier date out of the new list. Each new
            // button carries its own lottery as the command parameter.
            loterias.Children.Clear();
            semLoterias.IsVisible = message.Value.LoteriasPermitidas.Count == 0;
            foreach (var loteria in message.Value.LoteriasPermitidas)
            {
                var button = new Button
                {
                    FontAttributes = FontAttributes.Bold,
                    Text = loteria.Desc,
                    Command = message.Value.LoteriaSelect,
                    CommandParameter = loteria,
                    BackgroundColor = DorsanorColors.Primary,
                    CornerRadius = 10,
                    HeightRequest = 50,
                    MinimumWidthRequest = 80,
                    Padding = 5,
                    Margin = 5,
                };
                // The colour flips on every tap (Primary, then Loteria, then Primary again),
                // alongside the command. Every rebuild starts all buttons at Primary, which
                // matches none picked.
                button.Clicked += (s, e) => button.BackgroundColor = button.BackgroundColor != DorsanorColors.Loteria ? DorsanorColors.Loteria : DorsanorColors.Primary;
                loterias.Children.Add(button);
            }
        });

        // Six digits at most. The text reaches NsuPremiado through a two-way binding that resolves
        // once BindingContext is set at the end of the constructor.
        var nsu = new Entry { Placeholder = StringMessages.Lbl_Nsu, Keyboard = Keyboard.Numeric, MaxLength = 6 };
        nsu.SetBinding(Entry.TextProperty, nameof(RelatoriosButtonsViewModel.NsuPremiado));
        var seg = new Entry { Placeholder = StringMessages.Lbl_CodSec };
        seg.SetBinding(Entry.TextProperty, nameof(RelatoriosButtonsViewModel.SegPremiado));
        var qrCode = new Button { Text = StringMessages.Btn_Qrcode, ImageSource = "qrcodeIcon.png", Command = vm.ScanCommand };
        // The scan button sits inside the UsaPule section, so it shows only while both UsaPule and
        // UsaQrCode are true.
        qrCode.SetBinding(IsVisibleProperty, nameof(RelatoriosButtonsViewModel.UsaQrCode));
        var concluir = new Button
        {
            Text = msg.GetValueOrDefault(EnumOf(MSGS.CONCLUIR)),
            ImageSource = "inicializacaoIcon.png",
            BackgroundColor = DorsanorColors.Print,
            FontAttributes = FontAttributes.Bold,
            CornerRadius = 10,
            Command = vm.ProcessCommand,
        };

        var busy = new ActivityIndicator();
        // IsBusy drives both the spinning and the visibility, so the indicator takes no space
        // while idle.
        busy.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ViewModelBase.IsBusy));
        busy.SetBinding(IsVisibleProperty, nameof(ViewModelBase.IsBusy));
        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 10,
                Children =
                {
                    busy,
                    botoes,
                    Section(nameof(RelatoriosButtonsViewModel.UsaData), Titulo(StringMessages.Lbl_Data), Date(nameof(RelatoriosButtonsViewModel.Data))),
                    Section(nameof(RelatoriosButtonsViewModel.UsaPeriodo),
                        Titulo(msg.GetValueOrDefault(EnumOf(MSGS.DATA_INICIAL))), Date(nameof(RelatoriosButtonsViewModel.DataInicial)),
                        Titulo(msg.GetValueOrDefault(EnumOf(MSGS.DATA_FINAL))), Date(nameof(RelatoriosButtonsViewModel.DataFinal))),
                    Section(nameof(RelatoriosButtonsViewModel.UsaLoterias), Titulo(StringMessages.Lbl_LotDisponiveis), semLoterias, loterias),
                    Section(nameof(RelatoriosButtonsViewModel.UsaPule), nsu, seg, qrCode),
                    Section(nameof(RelatoriosButtonsViewModel.Selecionado), concluir),
                },
            },
        };
        BindingContext = vm;
    }

    private static Label Titulo(string text) =>
        new() { Text = text, HorizontalOptions = LayoutOptions.Center, FontSize = 20, FontAttributes = FontAttributes.Bold };

    private static DatePicker Date(string property)
    {
        // Dates show as day/month/year, and the picked date goes back to the named view model
        // property through DatePicker.Date's two-way default.
        var picker = new DatePicker { Format = "dd/MM/yyyy", HorizontalOptions = LayoutOptions.Center, FontSize = 20 };
        picker.SetBinding(DatePicker.DateProperty, property);
        return picker;
    }

    /// <summary>Views shown while the view model's flag is set.</summary>
    private static VerticalStackLayout Section(string flag, params Microsoft.Maui.Controls.View[] views)
    {
        var section = new VerticalStackLayout { Spacing = 5 };
        foreach (var view in views)
            section.Children.Add(view);
        // When the named flag is false, the whole stack hides with all its views; each view keeps
        // its own bindings.
        section.SetBinding(IsVisibleProperty, flag);
        return section;
    }
}

/*
 * Builds a menu page of buttons whose entries depend on flags in frame.config, each entry a (text,
 * icon, parameter) tuple with its text looked up in App.msg. Helper.CreateButton turns the
 * finished list into the page content. A static TempStored keeps game data shared across pages
 * until ResetData clears it. Disposal and OnDisappearing both drop the helper reference.
 */
using MelsaBex.Config;
using MelsaBex.FONTES.Cambista.Jogos;
using MelsaBex.FONTES.Cambista.Mensagens;
using MelsaBex.FONTES.Cambista.Resultado;
using MelsaBex.FONTES.Cambista.Valecasa;
using MelsaBex.Shared;
using MelsaBex.ViewModel;
using Microsoft.Maui.Controls.Xaml;
using static MelsaBex.App;

namespace MelsaBex.View;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class JogosMenuPage : ContentPage, IDisposable
{
    /// <summary>
    /// Static, so every instance and other pages share one store.
    /// </summary>
    public static TempStored DadosTempStored = new TempStored();
    private bool disposedValue;

    private Helper helper;
    
    private List<(string texto, string icone, string parametro)> list;
    readonly bool menuGame = true;

    public JogosMenuPage()
	{
		InitializeComponent();
        this.disposedValue = false;
        this.helper = new Helper();

        this.list = new List<(string, string, string)>();

        // menuGame is readonly and set only here to true, so this test depends only on
        // PouleShortcut.
        if (frame.config.PouleShortcut == "no" && menuGame)
        {
            list.Add((App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.EMISSAO_PULE)), "emissaoIcon.png", "emissaodepule"));
        }

        if (frame.config.Collector == false)
        {
            list.Add((App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.REPETIR_PULE)), "repetirIcon.png", "repetirpule"));
        }

        // The resend entry is added in every configuration.
        list.Add((App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.REENVIAR_PULE)), "reenviarIcon.png", "reenviarpule"));

        // Either branch adds the same cancellation entry, so it appears whenever AllowCancel is
        // true.
        if (frame.config.AllowCancel == true)
        {
            if (frame.config.PouleShortcut == "no" && menuGame)
            {
                list.Add((App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.ESTORNO_PULE)), "cancelamentoIcon.png", "estornodepule"));
            }
            else
            {
                list.Add((App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.ESTORNO_PULE)), "cancelamentoIcon.png", "estornodepule"));
            }
        }
        // If config is null the lifted comparison is false and no reprint button is added.
        if (frame.config?.AllowRePrint == 1)
        {
            this.list.Add((App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.REIMPRESSAO)), "impressoraIcon.png", "reimpressao"));
        }
        // Buttons follow the order in which entries were added above.
        this.Content = this.helper.CreateButton(list, false);
        this.BindingContext = new ViewModelBase();
    }

    ~JogosMenuPage()
    {
        // Finalizers run off the UI thread, so clearing the binding context is posted to the main
        // thread.
        MainThread.BeginInvokeOnMainThread(() => this.BindingContext = null);
        Dispose(false);
    }

    protected override void OnDisappearing()
    {
        this.helper = null;
        base.OnDisappearing();
    }

    protected override bool OnBackButtonPressed()
    {
        return base.OnBackButtonPressed();
    }

    public static void ResetData()
    {
        // Pule is cleared in place if present, while Vale and Jogo are replaced with null.
        DadosTempStored.Pule?.ClearPule();
        DadosTempStored.Vale = null;
        DadosTempStored.Jogo = null;

    }

    protected override void OnAppearing()
    {
        // The content is set enabled each time the page is shown.
        this.Content.IsEnabled = true;
        base.OnAppearing();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            this.helper = null;
            disposedValue = true;
        }
    }

    public virtual void Dispose()
    {
        // Não altere este código. Coloque o código de limpeza no método "Dispose(bool disposing)".
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

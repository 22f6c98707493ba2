/*
 * Holds four string values as bindable properties whose default binding mode is two-way, each
 * wrapped by a plain property that reads and writes through GetValue and SetValue, so XAML
 * bindings and code share one stored value.
 */
namespace MelsaBex;

public partial class PanelControl : ContentView
{
    /// <summary>
    /// With TwoWay as the default mode, a binding set without an explicit mode also writes changes
    /// made on the control back to its source.
    /// </summary>
    public static readonly BindableProperty DetalheJogoProperty = BindableProperty.Create(nameof(DetalheJogo), typeof(string), typeof(PanelControl), default(string), BindingMode.TwoWay );

    public static readonly BindableProperty JogoProperty = BindableProperty.Create(nameof(Jogo), typeof(string), typeof(PanelControl), default(string), BindingMode.TwoWay );


    public static readonly BindableProperty ValeProperty = BindableProperty.Create(nameof(Vale), typeof(string), typeof(PanelControl), default(string), BindingMode.TwoWay );


    public static readonly BindableProperty QtdLimiteProperty = BindableProperty.Create(nameof(QtdLimite), typeof(string), typeof(PanelControl), default(string), BindingMode.TwoWay );


    public string DetalheJogo
    {
        get => (string)GetValue(DetalheJogoProperty);
        set => SetValue(DetalheJogoProperty, value);
    }

    public string Jogo
    {
        get => (string)GetValue(JogoProperty);
        set => SetValue(JogoProperty, value);
    }

    public string Vale
    {
        get => (string)GetValue(ValeProperty);
        set => SetValue(ValeProperty, value);
    }

    public string QtdLimite
    {
        get => (string)GetValue(QtdLimiteProperty);
        set => SetValue(QtdLimiteProperty, value);
    }

    public PanelControl()
    {
        InitializeComponent();
    }

    ~PanelControl()
    {
        // A finalizer runs off the UI thread, so clearing the binding context is queued onto the
        // main thread.
        MainThread.BeginInvokeOnMainThread(() => BindingContext = null);
    }
}

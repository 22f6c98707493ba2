/*
 * A MAUI ContentView that holds bindable command and flag properties for a keypad and tracks which
 * of its two arrow buttons, proxBtn or antBtn, is highlighted. Of these properties, only Confirm
 * is pushed into a child control here. The others are just stored for bindings. Tapping one arrow
 * turns it light gray and resets the other to RGB(51,187,187). The cancel and confirm buttons
 * reset both arrows. Disposing clears three of the command properties.
 */
using CommunityToolkit.Maui.Core.Primitives;
using System.Threading.Tasks;

namespace MelsaBex;

public partial class KeyboardArrow : ContentView, IDisposable
{
    /// <summary>
    /// Guards Dispose(bool) so the properties are cleared only on the first call.
    /// </summary>
    bool disposedValue;

    public static readonly BindableProperty NumericCommandProperty =
        BindableProperty.Create(nameof(NumericCommand), typeof(Command), typeof(KeyboardArrow), null,
        BindingMode.OneWay);
    public Command NumericCommand
    {
        get => (Command)GetValue(NumericCommandProperty);
        set => SetValue(NumericCommandProperty, value);
    }

    public static readonly BindableProperty ConfirmProperty =
        BindableProperty.Create(nameof(Confirm), typeof(Command), typeof(KeyboardArrow), null,
        BindingMode.OneWay, propertyChanged: ConfirmPropertyChanged);

    /// <summary>
    /// Each new value, including null, replaces confirmBtn.Command directly. The old value is
    /// ignored.
    /// </summary>
    static void ConfirmPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        KeyboardArrow k = (KeyboardArrow)bindable;
        k.confirmBtn.Command = (Command)newValue;
    }
    public Command Confirm
    {
        get => (Command)GetValue(ConfirmProperty);
        set => SetValue(ConfirmProperty, value);
    }

    public static readonly BindableProperty ChangeFieldProperty =
        BindableProperty.Create(nameof(ChangeField), typeof(Command), typeof(KeyboardArrow), null,
        BindingMode.OneWay);
    public Command ChangeField
    {
        get => (Command)GetValue(ChangeFieldProperty);
        set => SetValue(ChangeFieldProperty, value);
    }

    public static readonly BindableProperty ProxBtnProperty =
        BindableProperty.Create(nameof(ProxBtn), typeof(bool), typeof(KeyboardArrow), null,
        BindingMode.OneWay);
    public bool ProxBtn
    {
        get => (bool)GetValue(ProxBtnProperty);
        set => SetValue(ProxBtnProperty, value);
    }

    public static readonly BindableProperty AntBtnProperty =
        BindableProperty.Create(nameof(AntBtn), typeof(bool), typeof(KeyboardArrow), null,
        BindingMode.OneWay);
    public bool AntBtn
    {
        get => (bool)GetValue(AntBtnProperty);
        set => SetValue(AntBtnProperty, value);
    }

    public static readonly BindableProperty ClearAllCommandProperty =
        BindableProperty.Create(nameof(ClearAllCommand), typeof(Command), typeof(KeyboardArrow), null,
        BindingMode.OneWay);
    public Command ClearAllCommand
    {
        get => (Command)GetValue(ClearAllCommandProperty);
        set => SetValue(ClearAllCommandProperty, value);
    }

    public static readonly BindableProperty ClearCommandProperty =
        BindableProperty.Create(nameof(ClearCommand), typeof(Command), typeof(KeyboardArrow), null,
        BindingMode.OneWay);
    public Command ClearCommand
    {
        get => (Command)GetValue(ClearCommandProperty);
        set => SetValue(ClearCommandProperty, value);
    }

    public KeyboardArrow()
    {
        InitializeComponent();

        // Both arrows start in the unselected color that the handlers below also restore.
        proxBtn.BackgroundColor = antBtn.BackgroundColor = Color.FromRgb(51, 187, 187);

        // Cancel and confirm both reset the two arrows, so no arrow stays highlighted once input
        // ends.
        cancelBtn.Clicked += (_, _) =>
        {
            antBtn.BackgroundColor = proxBtn.BackgroundColor = Color.FromRgb(51, 187, 187);
        };
        confirmBtn.Clicked += (_, _) =>
        {
            antBtn.BackgroundColor = proxBtn.BackgroundColor = Color.FromRgb(51, 187, 187);
        };
    }

    /// <summary>
    /// Runs the public Dispose, which also calls GC.SuppressFinalize on this object.
    /// </summary>
    ~KeyboardArrow()
    {
        Dispose();
    }

    /// <summary>
    /// Click handler for the up arrow. The sender is cast with as, so wiring this to a non-Button
    /// makes button null and the next line throws.
    /// </summary>
    public async void ButtonAnt_Clicked(object sender, EventArgs e)
    {
        // Awaiting the one-millisecond delay makes the recoloring run after the click event has
        // already returned.
        await Task.Delay(1);
        Button button = sender as Button;
        button.BackgroundColor = Colors.LightGray;

        // Keeps at most one arrow highlighted. For example, tapping proxBtn and then antBtn leaves
        // antBtn light gray and proxBtn back at RGB(51,187,187).
        proxBtn.BackgroundColor = Color.FromRgb(51, 187, 187);
    }

    /// <summary>
    /// Mirror of ButtonAnt_Clicked: it highlights the sender and resets antBtn instead of proxBtn.
    /// </summary>
    public async void ButtonProx_Clicked(object sender, EventArgs e)
    {
        await Task.Delay(1);
        Button button = sender as Button;
        button.BackgroundColor = Colors.LightGray;

        antBtn.BackgroundColor = Color.FromRgb(51, 187, 187);
    }

    /// <summary>
    /// The disposing flag is not read. Setting Confirm to null also clears confirmBtn.Command
    /// through ConfirmPropertyChanged.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            NumericCommand = null;
            Confirm = null;
            ClearAllCommand = null;
        }

        disposedValue = true;
    }

    public void Dispose()
    {
        // After an explicit Dispose, SuppressFinalize stops the finalizer from calling Dispose a
        // second time.
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

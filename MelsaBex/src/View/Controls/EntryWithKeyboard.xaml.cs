/*
 * A bindable numeric keypad control. A page binds EntryText two-way to its own text property and
 * sets a placeholder and a confirm command; the XAML part supplies the entry and the keys.
 * Changing the text or the placeholder reruns ShowEntry, which hides the entry when both are
 * empty.
 */
using System.Windows.Input;

namespace MelsaBex.View.Controls;

/// <summary>
/// A numeric keypad with the entry it fills. The entry shows only when there is a text or a placeholder,
/// since some pages show what is typed in an entry of their own.
/// </summary>
public partial class EntryWithKeyboard : ContentView
{
    /// <summary>
    /// TwoWay by default, so any binding set on EntryText carries changes both ways without naming
    /// a mode.
    /// </summary>
    public static readonly BindableProperty EntryTextProperty = BindableProperty.Create(
        nameof(EntryText), typeof(string), typeof(EntryWithKeyboard), null, BindingMode.TwoWay, propertyChanged: ShowEntry);

    public static readonly BindableProperty EntryPlaceholderProperty = BindableProperty.Create(
        nameof(EntryPlaceholder), typeof(string), typeof(EntryWithKeyboard), null, propertyChanged: ShowEntry);

    public static readonly BindableProperty EntryConfirmProperty = BindableProperty.Create(
        nameof(EntryConfirm), typeof(ICommand), typeof(EntryWithKeyboard));

    public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
        nameof(IsPassword), typeof(bool), typeof(EntryWithKeyboard), false);

    public EntryWithKeyboard()
    {
        InitializeComponent();
    }

    public string EntryText
    {
        get => (string)GetValue(EntryTextProperty);
        set => SetValue(EntryTextProperty, value);
    }

    public string EntryPlaceholder
    {
        get => (string)GetValue(EntryPlaceholderProperty);
        set => SetValue(EntryPlaceholderProperty, value);
    }

    public ICommand EntryConfirm
    {
        get => (ICommand)GetValue(EntryConfirmProperty);
        set => SetValue(EntryConfirmProperty, value);
    }

    public bool IsPassword
    {
        get => (bool)GetValue(IsPasswordProperty);
        set => SetValue(IsPasswordProperty, value);
    }

    /// <summary>
    /// Runs on changes to both EntryText and EntryPlaceholder and reads the current values of both.
    /// The entry therefore stays shown while either one is non-empty, for example an empty text
    /// with a placeholder set.
    /// </summary>
    private static void ShowEntry(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (EntryWithKeyboard)bindable;
        control.entry.IsVisible = !string.IsNullOrEmpty(control.EntryText) || !string.IsNullOrEmpty(control.EntryPlaceholder);
    }
}

using MelsaBex.View.Controls;
using MelsaBex.ViewModel;

namespace MelsaBex.View.KeyBoards.Card;

/// <summary>
/// A keypad entry of a card action: the card number, its password or the new password (CartoesViewModel mode).
/// </summary>
public class CartaoPage : ContentPage
{
    public CartaoPage(string mode, string action)
    {
        var keypad = new EntryWithKeyboard { IsPassword = mode != "cardNumber" };
        keypad.SetBinding(EntryWithKeyboard.EntryTextProperty, nameof(CartoesViewModel.Codigo));
        keypad.SetBinding(EntryWithKeyboard.EntryPlaceholderProperty, nameof(CartoesViewModel.EntryPlaceholder));
        keypad.SetBinding(EntryWithKeyboard.EntryConfirmProperty, nameof(CartoesViewModel.ConfirmCommand));
        Content = keypad;
        BindingContext = new CartoesViewModel(mode, action);
    }
}

/*
 * Cancels a ticket by its NSU. Digits typed on the keypad fill CodNsu, Confirm checks them and
 * asks for confirmation, and Cancel stores the zero-padded NSU in the static Nsu before running
 * the cancel transaction. On success it opens the cancel receipt preview built from field 63 of
 * the host's reply; on failure it clears the entry.
 */
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View.Controls;
using static MelsaBex.App;

namespace MelsaBex.View;

/// <summary>
/// Cancels a ticket: its NSU on the keypad, a confirmation, CANCEL, then the cancel receipt that the host sends
/// (printed twice with config.printSecondCancelTicket). The page is the keypad's binding context.
/// </summary>
public class EstornoPulePage : ContentPage
{
    /// <summary>The NSU CANCEL sends (6 digits).</summary>
    public static string Nsu;

    private string _codNsu;

    public EstornoPulePage()
    {
        Title = msg.GetValueOrDefault(EnumOf(MSGS.CANCELAMENTO_PULE));
        var keypad = new EntryWithKeyboard
        {
            EntryPlaceholder = msg.GetValueOrDefault(EnumOf(MSGS.DIGITE_NSU)),
            EntryConfirm = new Command(Confirm),
        };
        keypad.SetBinding(EntryWithKeyboard.EntryTextProperty, nameof(CodNsu));
        Content = new ScrollView { Content = new VerticalStackLayout { Padding = 15, Children = { keypad } } };
        BindingContext = this;
    }

    public string CodNsu
    {
        get => _codNsu;
        set
        {
            _codNsu = value;
            OnPropertyChanged();
        }
    }

    public Command<string> NumericCommand => new(digit =>
    {
        // Six digits at most, the full width of an NSU.
        if ((CodNsu?.Length ?? 0) < 6)
            CodNsu += digit;
    });

    public Command ClearCommand => new(() =>
    {
        if (!string.IsNullOrEmpty(CodNsu))
            CodNsu = CodNsu[..^1];
    });

    public Command ClearAllCommand => new(() => CodNsu = null);

    private void Confirm()
    {
        var dialogs = DependencyService.Get<IUserDialogs>();
        // Empty, non-numeric or all-zero input is refused. For example, "000123" parses to 123 and
        // is shown and sent as "000123" again.
        if (!int.TryParse(CodNsu, out var nsu) || nsu == 0)
        {
            dialogs.SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.NSU_INVALIDO)), 3);
            return;
        }
        dialogs.AlertBoxWithFunction(msg.GetValueOrDefault(EnumOf(MSGS.EXCLUIR_PULE)),
            $"{msg.GetValueOrDefault(EnumOf(MSGS.NSU))}: {nsu:D6}", async () => await Cancel(nsu.ToString("D6")));
    }

    private async Task Cancel(string nsu)
    {
        try
        {
            // Set before the transaction runs, because the cancel request reads the NSU from this
            // static rather than from a parameter.
            Nsu = nsu;
            var cancelled = await frame.TrnWithProgress(frame.TrnTypeEnum.TRN_TYPE_CANCEL, msg.GetValueOrDefault(EnumOf(MSGS.PROCESSANDO)));
            if (cancelled)
                await Navigation.PushAsync(new ImprimirPage(Utils.PreviewTypeEnum.PREVIEW_CANCEL, frame.MessageRec.getFieldValue(63),
                    frame.config.printSecondCancelTicket ? 2 : 1));
            else
                CodNsu = null;
        }
        catch (Exception ex)
        {
            // Errors are logged and shown, and the typed NSU is kept.
            LogMessages.ReportError(ex, DebugMessages.Error_CancelGame);
            DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Error_CancelGame, 3);
        }
    }
}

/*
 * Backs a numeric keypad for entering an access code. Digit commands build up AccessPass to at
 * most MaxLength characters, and the clear commands remove the last digit or the whole entry.
 * CheckPass compares the entry with configured codes: a match pushes MainMenu and removes the
 * bottom page of the navigation stack, while a mismatch logs an error and pushes OperadoraPage.
 * IsBusy blocks overlapping checks, and the entry is cleared when a check ends.
 */
using System.Text;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View;

namespace MelsaBex.ViewModel.KeyBoards;

internal class PasswordKeyboardViewModel : ViewModelBase, IDisposable
{
    private bool disposedValue;
    /// <summary>
    /// Reused by NumericCommandExec to join the current entry with the new digit.
    /// </summary>
    private StringBuilder sb = new StringBuilder();
    private string _accessPass;
    private string _EntryText;
    private string _EntryPlaceholder = DebugMessages.Dialog_EntryPass;
    private Command _CheckPass;
    private Command<string> _NumericCommand;
    private Command _ClearAllCommand;
    private Command _ClearCommand;
    /// <summary>
    /// Digits stop being added once the entry reaches this length. With 6, "123456" ignores a
    /// seventh press.
    /// </summary>
    public int MaxLength = 6;

    public PasswordKeyboardViewModel()
    {
    }

    public string AccessPass
    {
        get => _accessPass;
        set
        {
            _accessPass = value;
            OnPropertyChanged();
        }
    }

    public string EntryPlaceholder
    {
        get => _EntryPlaceholder;
        set
        {
            _EntryPlaceholder = value;
            OnPropertyChanged();
        }
    }

    public string EntryText
    {
        get => _EntryText;
        set
        {
            _EntryText = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// CheckPassExec calls ChangeCanExecute after each change to IsBusy, so bound buttons re-read
    /// this IsNotBusy condition.
    /// </summary>
    public Command CheckPass => _CheckPass
                                ??= new Command(async () => await CheckPassExec(), () => IsNotBusy);

    public Command<string> NumericCommand => _NumericCommand ?? (_NumericCommand = new Command<string>(number => NumericCommandExec(number)));

    /// <summary>
    /// Sets the entry to null rather than empty, since null is the "nothing entered" state the
    /// other methods test for.
    /// </summary>
    public Command ClearAllCommand => _ClearAllCommand ?? (_ClearAllCommand = new Command(() => AccessPass = null));

    public Command ClearCommand => _ClearCommand ?? (_ClearCommand = new Command(() => ClearCommandExec()));

    ~PasswordKeyboardViewModel() => Dispose();

    private void ClearCommandExec()
    {
        if (AccessPass is null)
            return;
        int length = AccessPass.Length;
        // Drops only the last character, so "123" becomes "12".
        if (length > 0)
            AccessPass = AccessPass.Substring(0, length - 1);
    }

    private void NumericCommandExec(string number)
    {
        int? length = AccessPass?.Length;
        // Only a non-null entry exactly MaxLength long blocks input. A null entry has no length
        // and falls through to start a new entry.
        if (length.GetValueOrDefault() == MaxLength && length.HasValue)
            return;
        if (AccessPass is null)
        {
            AccessPass = number;
        }
        else
        {
            sb?.Clear();
            AccessPass = sb?.Clear().Append(AccessPass).Append(number).ToString();
        }
    }

    private async Task CheckPassExec()
    {
        try
        {
            // The finally block still runs after this return.
            if (IsBusy) return;
            IsBusy = true;
            CheckPass.ChangeCanExecute();

            // Makes the method yield once before the comparisons run.
            await Task.Delay(1);

            // An empty entry skips every comparison and goes straight to the finally block, which
            // resets it.
            if (!string.IsNullOrEmpty(AccessPass))
            {
                // When the configuration status is OK, PwdAgent, BlockPassw and
                // DebugMessages.AccessPassword are accepted. Otherwise only TechPassw and
                // DebugMessages.AccessPassword are.
                if (frame.config.StatusOK)
                {
                    if (AccessPass == frame.config.PwdAgent || AccessPass == frame.config.BlockPassw || AccessPass == DebugMessages.AccessPassword)
                    {
                        try
                        {
                            LogMessages.WriteInfo(DebugMessages.Process_End);
                            await PushAsync(new MainMenu(true), true);
                        }
                        finally
                        {
                            // Runs even if the push throws. It removes the first page so the stack
                            // no longer holds the keypad's starting page beneath the menu.
                            if (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                            {
                                Application.Current.MainPage.Navigation.RemovePage(
                                        Application.Current.MainPage.Navigation.NavigationStack[0]);
                            }
                        }
                    }
                    else
                    {
                        LogMessages.WriteError(DebugMessages.Error_Password);
                        await PushAsync(new OperadoraPage(), true);
                    }
                }
                else if (AccessPass == frame.config.TechPassw || AccessPass == DebugMessages.AccessPassword)
                {
                    try
                    {
                        LogMessages.WriteInfo(DebugMessages.Process_End);
                        await PushAsync(new MainMenu(true), true);
                    }
                    finally
                    {
                        if (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                        {
                            Application.Current.MainPage.Navigation.RemovePage(
                                            Application.Current.MainPage.Navigation.NavigationStack[0]);
                        }
                    }
                }
                else
                {
                    LogMessages.WriteError(DebugMessages.Error_Password);
                    await PushAsync(new OperadoraPage(), true);
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure shows a snackbar, with 2 passed as its second argument, and logs the
            // exception instead of propagating it.
            DependencyService.Get<IUserDialogs>().SnackbarShow(App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.CONTATE_SUPORTE)), 2);
            LogMessages.WriteError(ex, DebugMessages.Error_PassPage);
        }
        finally
        {
            IsBusy = false;
            CheckPass.ChangeCanExecute();
            // Clears the entry after every attempt so the next one starts empty.
            AccessPass = null;
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        // disposedValue makes later calls no-ops. The disposing flag is not consulted, so the
        // finalizer path clears the same fields.
        if (!disposedValue)
        {
            _ClearCommand = null;
            _ClearAllCommand = null;
            _NumericCommand = null;
            _CheckPass = null;
            _accessPass = null;

            sb?.Clear();
            sb = null;
            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}

/*
 * Backs a numeric keypad screen where a collector code of up to five digits is typed, trimmed and
 * cleared, then saved to frame.config before ManutencaoMenuPage is opened. The keypad commands
 * build EntryCollectorCode one character at a time, and every property setter raises a change
 * notification so bound views refresh. The constructor loads the stored flag and code from
 * frame.config. Saving compares the typed value with the stored code and writes a zero-padded
 * value only when the entry is non-empty and differs from it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading.Tasks;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.DAL;
using MelsaBex.Model;
using MelsaBex.View;
using MelsaBex.Shared.Models;
using MelsaBex.Shared.Services;
using Microsoft.Maui.Controls;

namespace MelsaBex.ViewModel;

[SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
public class ManutencaoCollectorViewModel : ViewModelBase
{
    private bool _hasCollectorCode;
    private string _entryCollectorCode;
    private string _collectorCode;
    private string _entryPlaceholder;
    private string _entryText;
    private Command _ClearCommand;
    private Command<string> _NumericCommand;
    private Command _ClearAllCommand;
    /// <summary>
    /// Reused by every numeric press and cleared first each time, so text from an earlier press
    /// never leaks into the new value.
    /// </summary>
    private readonly StringBuilder _sb = new StringBuilder();

    private Command _saveCollectorCode;

    /// <summary>
    /// Class constructor
    /// </summary>
    public ManutencaoCollectorViewModel()
    {
        // The entry shows this default until a digit is typed.
        EntryPlaceholder = DEFAULT_COLLECTOR_PLACEHOLDER;
        HasCollectorCode = frame.config.Collector;
        CollectorCode = frame.config.CollectorCode;
    }

    /// <summary>
    /// Default Collector Place Holder
    /// </summary>
    private const string DEFAULT_COLLECTOR_PLACEHOLDER = "00001";

    /// <summary>
    /// Collector Code Maximum Length
    /// </summary>
    private const int _collectorCodeMaxLength = 5;

    /// <summary>
    /// Store if collector have collectorCode defined
    /// </summary>
    public bool HasCollectorCode
    {
        get { return _hasCollectorCode; }
        set 
        { 
            _hasCollectorCode = value;
            OnPropertyChanged("HasCollectorCode");
        }
    }

    /// <summary>
    /// Store the Entry Collector Code
    /// </summary>
    public string EntryCollectorCode
    {
        get { return _entryCollectorCode; }
        set 
        { 
            _entryCollectorCode = value;
            OnPropertyChanged("EntryCollectorCode");
        }
    }

    /// <summary>
    /// Store the collectorCode
    /// </summary>
    public string CollectorCode
    {
        get { return _collectorCode; }
        set 
        { 
            _collectorCode = value;
            OnPropertyChanged("CollectorCode");
        }
    }

    /// <summary>
    /// Store the Entry Place Holder.
    /// </summary>
    public string EntryPlaceholder
    {
        get { return _entryPlaceholder; }
        set 
        { 
            _entryPlaceholder = value;
            OnPropertyChanged("EntryPlaceholder");
        }
    }

    /// <summary>
    /// Store the Entry Text
    /// </summary>
    public string EntryText
    {
        get { return _entryText; }
        set 
        { 
            _entryText = value; 
            OnPropertyChanged("EntryText");
        }
    }

    /// <summary>
    /// Set Numeric action in design to commands
    /// </summary>
    public Command<string> NumericCommand
    {
        // Created on first access and cached; the command's string parameter is handed unchanged
        // to NumericCommandExec.
        get => _NumericCommand ?? (_NumericCommand =
            new Command<string>(number =>
                { NumericCommandExec(number); }));
    }

    /// <summary>
    /// Set action of ClearAll button
    /// </summary>
    public Command ClearAllCommand
    {
        // Sets null rather than an empty string, so the next digit takes the null branch of
        // NumericCommandExec and saving treats the entry as empty.
        get => _ClearAllCommand ?? (_ClearAllCommand = new Command(() => { EntryCollectorCode = null; }));
    }

    /// <summary>
    /// Set action of Clear button
    /// </summary>
    public Command ClearCommand
    {
        get => _ClearCommand ?? (_ClearCommand = new Command(() => { ClearCommandExec(); }));
    }

    /// <summary>
    /// Action Clear Text
    /// </summary>
    private void ClearCommandExec()
    {
        // A null entry has nothing to remove; an empty string also passes through unchanged
        // because of the length check below.
        if (EntryCollectorCode == null) return;
        var textLenght = EntryCollectorCode.Length;
        if (textLenght > 0)
        {
            // Drops only the last character, for example "123" becomes "12".
            EntryCollectorCode = EntryCollectorCode.Substring(0, textLenght - 1);
        }
    }

    /// <summary>
    /// Action Numeric Command
    /// </summary>
    /// <param name="number"> Receive number</param>
    private void NumericCommandExec(string number)
    {
        // Presses are ignored once the entry holds exactly five characters, for example "1234"
        // plus "5" gives "12345", and a further "6" is dropped.
        if (EntryCollectorCode?.Length == _collectorCodeMaxLength)
        {
            return;
        }

        // The first digit after a clear is assigned directly, with no builder needed.
        if (EntryCollectorCode == null)
        {
            EntryCollectorCode = number;
            return;
        }

        _sb?.Clear();
        EntryCollectorCode = _sb.Append(EntryCollectorCode).Append(number).ToString();
    }

    /// <summary>
    /// Set Command action of button to save and open Collector
    /// </summary>
    public Command SaveCollectorCode
    {
        get => _saveCollectorCode ?? (_saveCollectorCode = new Command(async () => { await SaveCollectorCodeExec(); }));
    }

    /// <summary>
    /// Save Collector Code and Navigate to ManutencaoMenuPage
    /// </summary>
    private async Task SaveCollectorCodeExec()
    {
        try
        {
            // With no stored code and nothing typed there is nothing to save or reuse, so a
            // snackbar is shown and no navigation happens.
            if (string.IsNullOrEmpty(frame.config.CollectorCode) && string.IsNullOrEmpty(EntryCollectorCode))
            {
                DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_SaveCollectorCode, ToastPosition.Bottom, 
                    ToastDuration.Long);
                return;
            }

            // The comparison runs before padding, so a typed "42" does not equal a stored "00042"
            // and is rewritten as the same padded value.
            if ((!string.IsNullOrEmpty(frame.config.CollectorCode) &&
                 frame.config.CollectorCode.Equals(EntryCollectorCode)) || string.IsNullOrEmpty(EntryCollectorCode))
            {
                await SafeNavigation.PushAsync(new ManutencaoMenuPage(), true);
            }
            else
            {
                // Left-pads with zeros to five characters, for example "42" becomes "00042"; a
                // five-digit entry is stored as typed.
                frame.config.CollectorCode = EntryCollectorCode.PadLeft(_collectorCodeMaxLength, '0');
                // The modified config is passed to its own Update call before the log entry and
                // navigation.
                frame.config.Update(frame.config);
                LogMessages.WriteInfo(DebugMessages.Process_End);
                await SafeNavigation.PushAsync(new ManutencaoMenuPage(), true);                
            }

        }
        catch (Exception error)
        {
            // Any exception from saving or navigation is logged here and not rethrown.
            LogMessages.WriteError(error, DebugMessages.Error_ChangeCollec);
        }
    }
}

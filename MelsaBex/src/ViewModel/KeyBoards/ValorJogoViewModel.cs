/*
 * Drives the stake keypad for one game held in a TempStored. Typed digits collect in auxNumber as
 * a count of cents and are shown in ValorJogo as current-culture currency. Confirm turns that text
 * back into a whole number and multiplies it by the number count in per-number mode. It rejects
 * the value when any accepted limit of the game's modalidade is exceeded, may split half into a
 * vale, and then opens ValesPage. Numeros is built once in the constructor, and IsBusy with
 * ChangeCanExecute keeps Confirm from overlapping itself.
 */
using MelsaBex.Config;
using MelsaBex.Messages;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.Model;
using MelsaBex.View;
using MelsaBex.View.Dynamic;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using static MelsaBex.Shared.Helper;
using static MelsaBex.Services.Valor.ValorService;

namespace MelsaBex.ViewModel.KeyBoards
{
    class ValorJogoViewModel : ViewModelBase, IDisposable
    {
        private bool disposedValue;

        #region Variables
        /// <summary>
        /// True means the typed value is per number, and Confirm multiplies it by the number count.
        /// False (SwitchTodos) means the value is the total for all numbers.
        /// </summary>
        private bool _SwitchCada;
        /// <summary>
        /// Holds the raw digits typed so far, read as cents. Null or empty means nothing has been
        /// typed, and every keypad command updates it together with ValorJogo.
        /// </summary>
        private string auxNumber;
        private string _ValorJogo;
        private string _Numeros;
        #endregion

        #region Getter and Setters
        public TempStored DadoJogo { get; set; }
        public string Jogo
        {
            get => DadoJogo.Jogo.JogoN;
        }

        public string DetalheJogo
        {
            get => GetDetalheJogo(DadoJogo);
        }

        public bool PanelEnabled
        {
            get => DadoJogo.Pule.Jogos.Count > 0;
        }
        /// <summary>
        /// The modalidade abbreviation is prefixed only when the placement text does not already
        /// contain it: Abrev "M" with Colocacao "1ao5" gives "M 1ao5".
        /// </summary>
        public string InfoGame
        {
            get =>
                !DadoJogo.Jogo.Colocacao.Contains(DadoJogo.Jogo.Modalidade.Abrev) ?
                DadoJogo.Jogo.Modalidade.Abrev + " " + DadoJogo.Jogo.Colocacao :
                DadoJogo.Jogo.Colocacao;
        }

        /// <summary>
        /// The per-number/all choice is offered only with more than one number and only when
        /// SplitValue is exactly "yes".
        /// </summary>
        public bool ShowOption
        {
            get => DadoJogo.Jogo.NumberOnGrid.Count > 1 && AllowRateio(DadoJogo.Jogo.Modalidade.SplitValue);
        }

        public bool SwitchCada
        {
            get => _SwitchCada;
            set
            {
                _SwitchCada = value;
                OnPropertyChanged("SwitchCada");
                OnPropertyChanged("SwitchTodos");
            }
        }

        /// <summary>
        /// Mirrors the same backing field, inverted. Its setter goes through SwitchCada, so both
        /// properties raise change notifications.
        /// </summary>
        public bool SwitchTodos
        {
            get => !_SwitchCada;
            set
            {
                SwitchCada = !value;
                OnPropertyChanged("SwitchCada");
            }
        }

        public string ValorJogo
        {
            get => _ValorJogo;
            set
            {
                _ValorJogo = value;
                OnPropertyChanged("ValorJogo");
            }
        }
        public string Numeros
        {
            get => _Numeros;
            set
            {
                _Numeros = value;
                OnPropertyChanged("Numeros");
            }
        }
        #endregion

        #region Commands

        #region NumericCommand
        /// <summary>
        /// Each command is built on first access and then cached. Dispose nulls these fields, so a
        /// later access builds a fresh command.
        /// </summary>
        private Command<string> _NumericCommand;
        public Command<string> NumericCommand => _NumericCommand ?? (_NumericCommand = new Command<string>((string number) =>
        {
            NumericCommandValorJogoExec(number);
        }));
        #endregion

        #region ClearAllCommand
        private Command _ClearAllCommand;
        public Command ClearAllCommand => _ClearAllCommand ?? (_ClearAllCommand = new Command(() =>
        {
            ClearAllCommandExec();
        }));
        #endregion

        #region ClearCommand
        private Command _ClearCommand;
        public Command ClearCommand => _ClearCommand ?? (_ClearCommand = new Command(() =>
        {
            ClearValorJogoCommandExec();
        }));
        #endregion

        #region ConfirmCommand
        /// <summary>
        /// CanExecute reads IsNotBusy. The button state refreshes when ConfirmCommandExecAsync
        /// calls ChangeCanExecute after changing IsBusy.
        /// </summary>
        private Command _ConfirmCommand;
        public Command ConfirmCommand => _ConfirmCommand ?? (_ConfirmCommand = new Command(async () =>
        {
            await ConfirmCommandExecAsync();
        }, () => IsNotBusy));
        #endregion

        #endregion

        #region Constructor
        private StringBuilder sb = new StringBuilder();
        public ValorJogoViewModel(TempStored jogo)
        {
            DadoJogo = jogo;
            // When the configuration's AmountBetall is true, the keypad starts in all-numbers
            // mode.
            _SwitchCada = !frame.config.AmountBetall;
            // MinGroup is parsed with int.Parse, so a non-numeric value throws here. With a
            // minimum group above 1, each number goes on its own bracketed line, so "12" and "34"
            // give "[12]" and "[34]" on separate lines. Otherwise the numbers are joined with
            // commas, giving "12, 34".
            if (int.Parse(jogo.Jogo.Modalidade.MinGroup) > 1)
            {
                foreach (string number in jogo.Jogo.NumberOnGrid)
                {
                    Numeros = !string.IsNullOrEmpty(Numeros) ?
                        sb?.Clear().Append(Numeros).Append("\n[").Append(number).Append("]").ToString() :
                        Numeros = "[" + number + "]";
                }
            }
            else
            {
                foreach (string number in jogo.Jogo.NumberOnGrid)
                {
                    Numeros = !string.IsNullOrEmpty(Numeros) ?
                        sb?.Clear().Append(Numeros).Append(", ").Append(number).ToString() :
                        Numeros = number;
                }
            }
        }

        /// <summary>
        /// An explicit Dispose suppresses this finalizer; otherwise the finalizer runs the same
        /// cleanup.
        /// </summary>
        ~ValorJogoViewModel()
        {
            Dispose();
        }
        #endregion

        #region CommandExecutes

        private async Task ConfirmCommandExecAsync()
        {
            List<AceitosModel> aceitos = null;
            try
            {
                // A tap made while a confirm is in progress returns at once.
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;
                ConfirmCommand.ChangeCanExecute();
                // Yields once, so the caller gets control back after Confirm is disabled, and the
                // checks continue afterwards.
                await Task.Delay(1);
                // An empty value or a zero value ends silently, with no message.
                if (string.IsNullOrEmpty(ValorJogo))
                {
                    return;
                }
                string val = FormattedStr(ValorJogo);
                // The value must parse as a whole number. A decimal text with a fractional part,
                // such as "12.50", makes int.Parse throw, and the catch then shows the exception
                // message.
                if (int.Parse(decimal.Parse(val).ToString()) == 0)
                {
                    return;
                }
                // Per-number mode stores the total: a value of 5 with 3 numbers gives 15.
                // All-numbers mode stores 5 as typed.
                DadoJogo.Jogo.Valor = SwitchCada ?
                    int.Parse((decimal.Parse(val) * DadoJogo.Jogo.NumberOnGrid.Count).ToString()) :
                    int.Parse(decimal.Parse(val).ToString());
                // Every limit row for the modalidade is checked. The first one that IsMaxAccepted
                // reports stops the confirm with a snackbar, and by then Valor already holds the
                // new amount.
                aceitos = new AceitosModel().GetByMod(DadoJogo.Jogo.Modalidade.Id);
                foreach (AceitosModel acc in aceitos)
                {
                    if (IsMaxAccepted(DadoJogo.Jogo.Modalidade.AcceptType, acc.MaxAccepted, DadoJogo.Jogo.Valor, DadoJogo.Jogo.NumberOnGrid.Count, DadoJogo.Jogo.SpecialMod.ColFin, DadoJogo.Jogo.SpecialMod.ColIni))
                    {
                        DependencyService.Get<IUserDialogs>().SnackbarShow(
                            App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.VALOR_NAO_PERMITIDO)),
                            3,
                            -1);
                        return;
                    }
                }
                // Earlier vales are cleared so that confirming again does not stack them.
                // AddValeGame then adds one when the special modalidade's AddVale is exactly
                // "yes".
                DadoJogo.Jogo.Vales?.Clear();
                if (DadoJogo.Jogo.SpecialMod != null && DadoJogo.Jogo.SpecialMod.AddVale == "yes")
                {
                    AddValeGame();
                }
                await PushAsync(new ValesPage(DadoJogo), true);
            }
            catch (Exception ex)
            {
                // Failures are logged and their message is shown. The finally block then resets
                // IsBusy and refreshes Confirm.
                LogMessages.WriteError(ex, DebugMessages.Error_GameConf);
                DependencyService.Get<IUserDialogs>().SnackbarShow(ex.Message, 3, 0);
            }
            finally
            {
                IsBusy = false;
                aceitos = null;
                ConfirmCommand.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Clears both the shown value and the digit buffer, so the next digit starts a new amount.
        /// </summary>
        private void ClearAllCommandExec()
        {
            ValorJogo = null;
            auxNumber = null;
        }
        /// <summary>
        /// Acts as backspace: drops the last digit and reformats the rest as cents, so "1234"
        /// becomes "123", shown as 1.23 in currency. Removing the only digit leaves an empty
        /// string.
        /// </summary>
        private void ClearValorJogoCommandExec()
        {
            if (string.IsNullOrEmpty(ValorJogo))
            {
                return;
            }
            auxNumber = auxNumber.Remove(auxNumber.Length - 1);
            ValorJogo = string.IsNullOrEmpty(auxNumber) ?
                "" :
                decimal.Parse((int.Parse(auxNumber) / 100d).ToString()).ToString("C2");
        }
        /// <summary>
        /// The first digit is shown directly as cents: "5" becomes 5 / 100 = 0.05, formatted with
        /// C2. Later digits are appended, and Helper.VerifyMaxLength returns both the kept digits
        /// and the text to show.
        /// </summary>
        private void NumericCommandValorJogoExec(string number)
        {
            if (string.IsNullOrEmpty(auxNumber))
            {
                auxNumber = number;
                ValorJogo = decimal.Parse((int.Parse(auxNumber) / 100d).ToString()).ToString("C2");
                return;
            }
            sb?.Clear();
            // The length is capped at MAX_VALUE_PRICE_LENGTH digits.
            auxNumber = sb.Append(auxNumber).Append(number).ToString();
            (auxNumber, ValorJogo) = Helper.VerifyMaxLength(auxNumber, Consts.MAX_VALUE_PRICE_LENGTH);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Only the exact, case-sensitive text "yes" enables splitting. Null or any other value
        /// returns false.
        /// </summary>
        private bool AllowRateio(string splitValue)
        {
            const string SPLIT_VALUE_TRUE_STRING = "yes";
            if (splitValue == SPLIT_VALUE_TRUE_STRING)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Splits the game value in half between the game and one new vale using integer division,
        /// so an odd value drops one unit: 15 becomes 7 and 7. The vale takes the game's JogoId and
        /// Emd and the special modalidade's vale placements.
        /// </summary>
        private void AddValeGame()
        {
            ValesTempStored vale = new ValesTempStored();
            ModalidadesModel mod = new ModalidadesModel();
            try
            {
                vale.JogoId = DadoJogo.Jogo.JogoId;
                vale.Valor = DadoJogo.Jogo.Valor / 2;
                DadoJogo.Jogo.Valor = DadoJogo.Jogo.Valor / 2;
                vale.Emd = DadoJogo.Jogo.Emd;
                vale.ColIni = DadoJogo.Jogo.SpecialMod.ValeColIni;
                vale.ColFin = DadoJogo.Jogo.SpecialMod.ValeColFin;
                vale.ColExt = DadoJogo.Jogo.SpecialMod.ValeColExt;
                // ColFormat also rewrites the game's own Colocacao, not only the vale's.
                ColFormat(vale);
                vale.ValeMod = mod.Get(DadoJogo.Jogo.SpecialMod.ValeMod);
                // When the vale modalidade id is not found, the vale falls back to the game's own
                // modalidade.
                if (vale.ValeMod == null)
                {
                    vale.ValeMod = DadoJogo.Jogo.Modalidade;
                }
                DadoJogo.Jogo.Vales.Add(vale);
            }
            finally
            {
                vale = null;
                mod = null;
            }
        }
        /// <summary>
        /// Builds placement text from a start and an end. Different values such as 1 and 5 give
        /// "1ao5", and equal values such as 1 and 1 give "1P".
        /// </summary>
        private void ColFormat(ValesTempStored vale)
        {
            DadoJogo.Jogo.Colocacao = DadoJogo.Jogo.SpecialMod.ColIni != DadoJogo.Jogo.SpecialMod.ColFin ?
                $"{DadoJogo.Jogo.SpecialMod.ColIni}ao{DadoJogo.Jogo.SpecialMod.ColFin}" :
                $"{DadoJogo.Jogo.SpecialMod.ColIni}P";

            vale.ValeColocacao = DadoJogo.Jogo.SpecialMod.ValeColIni != DadoJogo.Jogo.SpecialMod.ValeColFin ?
                $"{DadoJogo.Jogo.SpecialMod.ValeColIni}ao{DadoJogo.Jogo.SpecialMod.ValeColFin}" :
                $"{DadoJogo.Jogo.SpecialMod.ValeColIni}P";
        }
        #endregion

        #region IDispose
        /// <summary>
        /// Cleanup runs once, guarded by disposedValue, and is the same whether or not disposing is
        /// true. Afterwards DadoJogo is null, so the getters that read it throw
        /// NullReferenceException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                _NumericCommand = null;
                _ClearAllCommand = null;
                _ClearCommand = null;
                _ConfirmCommand = null;

                DadoJogo = null;
                sb?.Clear();
                sb = null;

                disposedValue = true;
            }
        }
        public void Dispose()
        {
            // Não altere este código. Coloque o código de limpeza no método 'Dispose(bool disposing)'
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

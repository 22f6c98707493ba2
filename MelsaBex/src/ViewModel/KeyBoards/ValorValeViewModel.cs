/*
 * Drives the keypad for the value of one vale attached to a game, using the same cents-based entry
 * as ValorJogoViewModel. Confirm checks the value against the limits of the vale's own modalidade
 * and placements. It then appends DadoJogo.Vale to the game's Vales, swaps in a fresh
 * ValesTempStored and opens ValesPage. Every run ends by calling ReturnTo with the name of
 * ValorJogoPage.
 */
using MelsaBex.Config;
using MelsaBex.Messages;
using MelsaBex.Resources.Strings;
using MelsaBex.Shared;
using MelsaBex.Model;
using MelsaBex.View;
using MelsaBex.View.KeyBoards;
using System;
using System.Text;
using System.Threading.Tasks;
using static MelsaBex.Shared.Helper;
using static MelsaBex.Services.Valor.ValorService;
using MelsaBex.Services;

namespace MelsaBex.ViewModel.KeyBoards
{
    class ValorValeViewModel : ViewModelBase, IDisposable
    {
        private bool disposedValue;

        #region Variables
        private bool _SwitchCada;
        private string auxNumber;
        private string _ValorVale;
        private string _Numeros;
        #endregion

        #region Getter and Setters
        public TempStored DadoJogo { get; set; }
        /// <summary>
        /// Labels the vale with its position, so with two vales already in Vales it shows #3.
        /// DadoJogo.Vale and its ValeMod must be set before this is read.
        /// </summary>
        public string Vale
        {
            get => $"{DadoJogo.Jogo.Modalidade.Abrev} - VALE {DadoJogo.Vale.ValeMod.Abrev} #{DadoJogo.Jogo.Vales.Count + 1}";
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
        /// Follows the same prefix rule as the game's placement, with "V - " always in front:
        /// ValeMod abbreviation "M" with ValeColocacao "1P" gives "V - M 1P".
        /// </summary>
        public string InfoVale
        {
            get =>
                !DadoJogo.Vale.ValeColocacao.Contains(DadoJogo.Vale.ValeMod.Abrev) ?
                "V - " + DadoJogo.Vale.ValeMod.Abrev + " " + DadoJogo.Vale.ValeColocacao :
                "V - " + DadoJogo.Vale.ValeColocacao;
        }

        /// <summary>
        /// Unlike the game keypad, the per-number choice needs only more than one number, with no
        /// SplitValue check.
        /// </summary>
        public bool ShowOption
        {
            get => DadoJogo.Jogo.NumberOnGrid.Count > 1;
        }

        /// <summary>
        /// True scales the typed value by the number count on confirm; false keeps it as the total.
        /// </summary>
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

        public bool SwitchTodos
        {
            get => !_SwitchCada;
            set
            {
                SwitchCada = !value;
                OnPropertyChanged("SwitchCada");
            }
        }

        public string ValorVale
        {
            get => _ValorVale;
            set
            {
                _ValorVale = value;
                OnPropertyChanged("ValorVale");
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
        private Command<string> _NumericCommand;
        public Command<string> NumericCommand => _NumericCommand ?? (_NumericCommand = new Command<string>((string number) =>
        {
            NumericCommandValorValeExec(number);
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
            ClearValorValeCommandExec();
        }));
        #endregion

        #region ConfirmCommand
        private Command _ConfirmCommand;
        public Command ConfirmCommand => _ConfirmCommand ?? (_ConfirmCommand = new Command(async () =>
        {
            await ConfirmCommandExecAsync();
        }, () => IsNotBusy));
        #endregion

        #endregion

        #region Constructor
        private StringBuilder sb = new StringBuilder();
        public ValorValeViewModel(TempStored jogo)
        {
            DadoJogo = jogo;
            // Starts in all-numbers mode when AmountBetall is configured true. No number list is
            // built here.
            _SwitchCada = !frame.config.AmountBetall;
        }

        ~ValorValeViewModel()
        {
            Dispose();
        }
        #endregion

        #region CommandExecutes
        private async Task ConfirmCommandExecAsync()
        {
            System.Collections.Generic.List<AceitosModel> aceitos = null;
            try
            {
                // A tap made while a confirm is in progress returns at once.
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;
                ConfirmCommand.ChangeCanExecute();
                await Task.Delay(1);
                // An empty or zero value ends without a message, but the finally block still calls
                // ReturnTo.
                if (string.IsNullOrEmpty(ValorVale))
                {
                    return;
                }
                string val = FormattedStr(ValorVale);
                if (int.Parse(decimal.Parse(val).ToString()) == 0)
                {
                    return;
                }
                // Per-number mode stores the total: 4 with 3 numbers gives 12.
                DadoJogo.Vale.Valor = SwitchCada ?
                    int.Parse((decimal.Parse(val) * DadoJogo.Jogo.NumberOnGrid.Count).ToString()) :
                    int.Parse(decimal.Parse(val).ToString());
                // The limits and their AcceptType are those of the vale's modalidade.
                aceitos = new AceitosModel().GetByMod(DadoJogo.Vale.ValeMod.Id);
                foreach (AceitosModel acc in aceitos)
                {
                    // The placement arguments come from the vale, not from the game's SpecialMod.
                    if (IsMaxAccepted(DadoJogo.Vale.ValeMod.AcceptType, acc.MaxAccepted, DadoJogo.Vale.Valor, DadoJogo.Jogo.NumberOnGrid.Count, DadoJogo.Vale.ColFin, DadoJogo.Vale.ColIni))
                    {
                        DependencyService.Get<IUserDialogs>().SnackbarShow(
                            App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.VALOR_NAO_PERMITIDO)),
                            3,
                            -1);
                        return;
                    }
                }
                // The filled vale is stored, then DadoJogo.Vale is replaced with a new empty one,
                // so editing the next vale does not change the stored object.
                DadoJogo.Jogo.Vales.Add(DadoJogo.Vale);
                DadoJogo.Vale = new ValesTempStored();
                await SafeNavigation.PushAsync(new ValesPage(DadoJogo), false);
            }
            catch (Exception ex)
            {
                LogMessages.WriteError(ex, DebugMessages.Error_ValeValor);
                DependencyService.Get<IUserDialogs>().SnackbarShow(ex.Message, 3, 0);
            }
            finally
            {
                // Because this sits in finally, it runs on every exit: after the ValesPage push
                // when one happened, and also after a rejected limit or an exception.
                ReturnTo(nameof(ValorJogoPage));
                aceitos?.Clear();
                aceitos = null;
                IsBusy = false;
                ConfirmCommand.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Clears the shown value and the digit buffer together.
        /// </summary>
        private void ClearAllCommandExec()
        {
            ValorVale = null;
            auxNumber = null;
        }
        private void ClearValorValeCommandExec()
        {
            if (string.IsNullOrEmpty(ValorVale))
            {
                return;
            }
            // Backspace on the cents buffer: "450" becomes "45", shown as 0.45 in currency.
            auxNumber = auxNumber.Remove(auxNumber.Length - 1);
            ValorVale = string.IsNullOrEmpty(auxNumber) ?
                "" :
                decimal.Parse((int.Parse(auxNumber) / 100d).ToString()).ToString("C2");
        }
        private void NumericCommandValorValeExec(string number)
        {
            if (string.IsNullOrEmpty(auxNumber))
            {
                // A first digit "7" shows as 0.07. Later digits go through VerifyMaxLength with
                // the MAX_VALUE_PRICE_LENGTH cap.
                auxNumber = number;
                ValorVale = decimal.Parse((int.Parse(auxNumber) / 100d).ToString()).ToString("C2");
                return;
            }
            sb?.Clear();
            auxNumber = sb.Append(auxNumber).Append(number).ToString();

            (auxNumber, ValorVale) = Helper.VerifyMaxLength(auxNumber, Consts.MAX_VALUE_PRICE_LENGTH);
        }
        #endregion

        #region IDispose
        /// <summary>
        /// Cleanup runs once. Afterwards DadoJogo and sb are null, so the getters and keypad
        /// handlers that use them throw NullReferenceException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                _NumericCommand = null;
                _ClearCommand = null;
                _ClearAllCommand = null;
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

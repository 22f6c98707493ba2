/*
 * Code-behind for a number keypad page: typed values become removable buttons in gridNumeros, and
 * each button's text is mirrored, in the same order, into the view model's
 * DadoJogo.Jogo.NumberOnGrid list. Entry_TextChanged acts once the entry holds MaxLength
 * characters. Depending on the Modalidade limits MinGroup, MaxGroup and MaxBet, which are stored
 * as strings and parsed on each use, it either adds a new button or appends to the last button as
 * a dot-separated group. VerifyKeyboard recomputes whether the keypad stays enabled, and it also
 * caches the view model in a field that the AddNumber message handler reads. The AddNumber
 * registration lives only while the page is shown, while the DisableTouch registration lasts for
 * the page's lifetime.
 */
using MelsaBex.Config;
using MelsaBex.Resources.Strings;
using MelsaBex.Resources.Styles;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.ViewModel.KeyBoards;
using CommunityToolkit.Mvvm.Messaging;

namespace MelsaBex.View.KeyBoards;

public partial class NumerosPage : ContentPage, IDisposable
{
    Utils utils = new();
    Helper helper = new();
    /// <summary>
    /// Holds the most recently created number button, whether it came from the AddNumber handler or
    /// from a grouped or plain entry.
    /// </summary>
    Button newBtn;
    /// <summary>
    /// Assigned only by VerifyKeyboard; the AddNumber handler relies on VerifyKeyboard having run
    /// first.
    /// </summary>
    NumerosViewModel viewModel;
    /// <summary>
    /// Reset to false whenever a new button starts or one is removed, and set to true once a group
    /// grows past nine numbers.
    /// </summary>
    bool heightChanged = false;
    private bool disposedValue;

    public NumerosPage()
    {
        InitializeComponent();
    }

    ~NumerosPage()
    {
        // The finalizer also detaches the binding context and the touch-lock message registration; the
        // page's own work runs on the main thread, as UI work must.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            Dispose(false);
            BindingContext = null;
        });
        // Unlike the work queued above, this unregistration runs directly on the finalizer thread.
        WeakReferenceMessenger.Default.Unregister<DisableTouch>(this);
    }

    public NumerosPage(TempStored jogo, bool clearNumbers = true)
    {
        InitializeComponent();
        BindingContext = new NumerosViewModel(jogo);
        // The counter label is shown only for modes whose MaxGroup exceeds 10, for example "15"
        // but not "10".
        lblCount.IsVisible = int.Parse(jogo.Jogo?.Modalidade?.MaxGroup) > 10;
        lblCount.Text = "00";
        // Passing false keeps the numbers and the group count already stored in the game data, so
        // the page can reopen with an existing selection.
        if (clearNumbers)
        {
            ((NumerosViewModel)BindingContext).TotalOnGroup = 0;
            ((NumerosViewModel)BindingContext).DadoJogo.Jogo.NumberOnGrid = new List<string>();
        }

        // Incoming DisableTouch messages lock the number grid; OnAppearing enables it again.
        WeakReferenceMessenger.Default.Register<DisableTouch>(this, (_, _) => { gridNumeros.IsEnabled = false; });
    }

    protected override void OnDisappearing()
    {
        // Unregistering here keeps AddNumber active only while the page is visible, and it lets
        // OnAppearing register again without a duplicate registration for the same recipient and
        // message type.
        WeakReferenceMessenger.Default.Unregister<AddNumber>(this);
        base.OnDisappearing();
    }

    protected override void OnAppearing()
    {
        WeakReferenceMessenger.Default.Register<AddNumber>(this, (_, message) =>
        {
            // The button shows the view model's current Numero; text longer than 5 characters gets
            // font size 14 and image spacing 4, otherwise 16 and 10.
            newBtn = new Button()
            {
                Text = viewModel.Numero,
                ImageSource = "rubbish",
                CornerRadius = 5,
                FontSize = viewModel.Numero.Length > 5 ? 14 : 16,
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Bottom,
                    viewModel.Numero.Length > 5 ? 4 : 10),
                LineBreakMode = LineBreakMode.WordWrap,
                Padding = new Thickness(7),
                Margin = 2
            };
            if (viewModel is null) return;
            if (viewModel.DadoJogo.Jogo.Modalidade is null) return;
            // Rejects the number when one more button would exceed MaxBet; for example, with
            // MaxBet "3" and 3 buttons, 4 > 3, so nothing is added.
            if (gridNumeros.Children.Count + 1 > int.Parse(viewModel.DadoJogo.Jogo.Modalidade.MaxBet))
            {
                return;
            }
            newBtn.Clicked += NewBtn_Clicked;
            gridNumeros.Children.Add(newBtn);
            ++viewModel.QtdeNumero;
            // The button and the list entry are added together so that a button's position matches
            // its entry in NumberOnGrid.
            viewModel.DadoJogo.Jogo.NumberOnGrid.Add(viewModel.Numero);
        });
        // Runs before the page finishes appearing, so the viewModel field used by the handler
        // above is set and the keypad state reflects any numbers kept from before.
        VerifyKeyboard();
        gridNumeros.IsEnabled = true;

        base.OnAppearing();
    }

    void Entry_TextChanged(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
        var entry = (Entry)sender;
        var vm = (NumerosViewModel)BindingContext;
        VerifyKeyboard();
        try
        {
            // True when the bet is already complete: either single-number mode with MaxBet
            // entries, or a full group (TotalOnGroup equal to MaxGroup) together with MaxBet
            // entries.
            if (int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxGroup) == 1 &&
                int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxBet) == vm.DadoJogo.Jogo.NumberOnGrid.Count ||
                (int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxGroup) > 0 &&
                 int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxGroup) == vm.TotalOnGroup &&
                 int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxBet) == vm.DadoJogo.Jogo.NumberOnGrid.Count ||
                 int.Parse(vm.DadoJogo.Jogo.Modalidade.MinGroup) !=
                 int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxGroup) &&
                 int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxGroup) > 0 &&
                 int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxGroup) == vm.TotalOnGroup &&
                 int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxBet) == vm.DadoJogo.Jogo.NumberOnGrid.Count))
            {
                switch (vm.DadoJogo.Jogo.Modalidade.Id)
                {
                    // For mode ids 20 to 24, confirmation happens only when the current group is
                    // full; otherwise the switch breaks and normal entry handling continues.
                    case >= 20 and <= 24:
                        if (int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxGroup) == vm.TotalOnGroup)
                        {
                            vm.isKeyboardEnable = false;
                            vm.ConfirmCommand.Execute(vm.ConfirmCommand);
                            return;
                        }

                        break;
                    default:
                    {
                        var confirmCommand = vm.ConfirmCommand;
                        // In the default case the handler always returns here, whether or not
                        // confirmation ran, so no further text is processed.
                        if (int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxGroup) > 1)
                        {
                            vm.isKeyboardEnable = false;
                            confirmCommand.Execute(vm.ConfirmCommand);
                        }
                        else if (vm.DadoJogo.Jogo.NumberOnGrid.Count == int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxBet))
                        {
                            vm.isKeyboardEnable = false;
                            confirmCommand.Execute(vm.ConfirmCommand);
                        }

                        return;
                    }
                }
            }

            if (!String.IsNullOrEmpty(entry.Text))
            {
                // Text shorter than MaxLength is treated as still being typed and is ignored.
                if (entry.Text?.Length == vm.MaxLength)
                {
                    var newText = entry.Text;
                    vm.NumberIsValid(newText, true);
                    // When the whole value arrived at once (the previous text was empty) and
                    // lengths vary, it is cut to MinLength; for example, MinLength 2 and "1234"
                    // becomes "12".
                    if (vm.MinLength != vm.MaxLength && String.IsNullOrEmpty(e.OldTextValue))
                    {
                        newText = newText.Substring(0, vm.MinLength);
                    }

                    // Recounts the group size from the dots in the last button, so "05.12.33"
                    // gives 3; if the grid is empty, Last throws and the catch below logs it.
                    if (vm.TotalOnGroup > 0)
                    {
                        var lastBtn = (Button)gridNumeros.Children.Last();
                        vm.TotalOnGroup = lastBtn.Text.Split(".").Length;
                    }

                    // Grouping mode: the mode requires groups of more than one number and the
                    // current group still has room.
                    if (int.Parse(vm.DadoJogo.Jogo.Modalidade.MinGroup) > 1 &&
                        int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxGroup) > vm.TotalOnGroup)
                    {
                        int dotCount = 0;
                        if (vm.TotalOnGroup > 0)
                        {
                            // Counts the parts of the last stored entry and corrects TotalOnGroup
                            // if it differs from the button-based count.
                            foreach (string part in vm.DadoJogo.Jogo.NumberOnGrid.Last().Split("."))
                            {
                                dotCount++;
                            }

                            if (dotCount != vm.TotalOnGroup)
                            {
                                vm.TotalOnGroup = dotCount;
                            }
                        }

                        // With no buttons, or no group in progress, the number starts a new group
                        // of one.
                        if (gridNumeros.Children.Count == 0 || vm.TotalOnGroup == 0)
                        {
                            newBtn = new Button()
                            {
                                Text = newText,
                                ImageSource = "rubbish",
                                CornerRadius = 5,
                                FontSize = newText.Length > 5 ? 14 : 16,
                                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Bottom,
                                    newText.Length > 5 ? 4 : 10),
                                LineBreakMode = LineBreakMode.WordWrap,
                                Padding = new Thickness(7),
                                Margin = 2
                            };
                            newBtn.Clicked += NewBtn_Clicked;
                            heightChanged = false;
                            gridNumeros.Children.Add(newBtn);
                            vm.DadoJogo.Jogo.NumberOnGrid.Add(newText);
                            ++vm.TotalOnGroup;
                            lblCount.Text = vm.TotalOnGroup.ToString();
                            NumerosViewModel.NumbersQty = lblCount.Text;
                            ++vm.QtdeNumero;
                            vm.Numero = null;
                            return;
                        }

                        var fbtn = (Button)gridNumeros.Children.Last();
                        // The repeat check is a substring test against the whole dotted text of
                        // the last entry; for example, "12" against "05.12" is rejected.
                        if (vm.DadoJogo.Jogo.Modalidade.AllowRepeat == "no" &&
                            vm.DadoJogo.Jogo.NumberOnGrid.Last().Contains(newText))
                        {
                            DependencyService.Get<IUserDialogs>().SnackbarShow(
                                DebugMessages.Dialog_InsertNumb,
                                AppearanceEnum.Error);
                            vm.Numero = null;
                            return;
                        }

                        fbtn.Text += "." + newText;
                        var split = fbtn.Text.Split('.');

                        if (split.Length > int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxGroup))
                        {
                            split = split.SkipLast(1).ToArray();
                            fbtn.Text = string.Join('.', split);
                        }

                        if (vm.TotalOnGroup > 9 &&
                            !heightChanged)
                        {
                            heightChanged = true;
                        }

                        ++vm.TotalOnGroup;
                        lblCount.Text = vm.TotalOnGroup.ToString();
                        NumerosViewModel.NumbersQty = lblCount.Text;
                        var numberList = vm.DadoJogo.Jogo.NumberOnGrid;
                        // Overwrites the last list entry with the grown group so the list still
                        // matches the button texts.
                        numberList[numberList.Count - 1] = fbtn.Text;
                        vm.Numero = null;

                        return;
                    }

                    // Non-grouping path, or a full group: each number gets its own button.
                    newBtn = new Button()
                    {
                        Text = newText,
                        ImageSource = "rubbish",
                        CornerRadius = 5,
                        FontSize = newText.Length > 5 ? 14 : 16,
                        ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Bottom,
                            newText.Length > 5 ? 4 : 10),
                        LineBreakMode = LineBreakMode.WordWrap,
                        Padding = new Thickness(7),
                        Margin = 2
                    };
                    newBtn.Clicked += NewBtn_Clicked;
                    heightChanged = false;
                    gridNumeros.Children.Add(newBtn);
                    ++vm.QtdeNumero;
                    // In grouping modes this button opens a new group that already holds one
                    // number.
                    if (int.Parse(vm.DadoJogo.Jogo.Modalidade.MinGroup) > 1)
                    {
                        vm.TotalOnGroup = 1;
                        vm.Numero = null;
                    }

                    vm.DadoJogo.Jogo.NumberOnGrid.Add(newText);

                    if (lblCount.IsVisible)
                    {
                        lblCount.Text = vm.TotalOnGroup.ToString();
                        NumerosViewModel.NumbersQty = lblCount.Text;
                    }

                    vm.Numero = null;
                }
            }

            // When the group count is already above MaxGroup, the previous entry text is added as
            // a separate button.
            if (vm.TotalOnGroup > int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxGroup))
            {
                var fbtn = new Button()
                {
                    Text = e.OldTextValue,
                    ImageSource = "rubbish",
                    CornerRadius = 5,
                    FontSize = e.OldTextValue.Length > 5 ? 14 : 16,
                    ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Bottom,
                        e.OldTextValue.Length > 5 ? 4 : 10),
                    LineBreakMode = LineBreakMode.WordWrap,
                    Padding = new Thickness(7),
                    Margin = 2
                };
                fbtn.Clicked += NewBtn_Clicked;
                gridNumeros.Children.Add(fbtn);
            }

            // Scrolls toward the far corner so the newest button is visible; the returned task is
            // not awaited.
            myScroll.ScrollToAsync(gridNumeros.Width, gridNumeros.Height, true);
        }
        catch (Exception error)
        {
            LogMessages.WriteError(error, DebugMessages.Error_TextChanged);
            vm.Numero = null;
        }
    }

    void NewBtn_Clicked(System.Object sender, System.EventArgs e)
    {
        var btn = (Button)sender;
        var vm = (NumerosViewModel)BindingContext;
        // Undoes what adding did: the count, the button and the matching list entry.
        --vm.QtdeNumero;
        gridNumeros.Children.Remove(btn);
        // Newlines are stripped so the text matches the stored entry before removal.
        if (btn.Text.Contains("\n"))
        {
            btn.Text = btn.Text.Replace("\n", "");
        }

        // List.Remove deletes only the first equal entry, so with duplicate values the earliest
        // one goes.
        vm.DadoJogo.Jogo.NumberOnGrid.Remove(btn.Text);
        // Resetting the group count makes the next typed number start a new group rather than
        // extend another button.
        vm.TotalOnGroup = 0;
        heightChanged = false;
        VerifyKeyboard();
        // The keyboard is re-enabled whenever the count drops below MaxBet.
        if (vm.QtdeNumero < int.Parse(vm.DadoJogo.Jogo.Modalidade.MaxBet))
        {
            vm.KeyboardEnable = true;
            OnPropertyChanged(nameof(vm.KeyboardEnable));
        }
    }

    protected override bool OnBackButtonPressed()
    {
        // Clears the buttons before the default back navigation runs.
        gridNumeros?.Children?.Clear();
        return base.OnBackButtonPressed();
    }

    /// <summary>
    /// Decides whether the keypad stays enabled and recolors randomBtn red when it is locked or in
    /// the primary color when it is open; callers without arguments get the limit-based check only.
    /// </summary>
    public void VerifyKeyboard(bool diffGroups = false, int totGroups = 0)
    {
        viewModel = (NumerosViewModel)BindingContext;
        if (diffGroups)
        {
            // In the different-groups case a group below MinGroup only shows a warning and leaves
            // the keypad as it is.
            if (totGroups < int.Parse(viewModel.DadoJogo.Jogo.Modalidade.MinGroup))
            {
                DependencyService.Get<IUserDialogs>().SnackbarShow(
                    "GRUPO DEVE TER NO MÍNIMO " + viewModel.DadoJogo.Jogo.Modalidade.MinGroup + " NÚMEROS", AppearanceEnum.Warning);
                return;
            }

            randomBtn.BackgroundColor = Colors.Red;
            gridNumeros.IsEnabled = false;
            viewModel.KeyboardEnable = false;
            OnPropertyChanged(nameof(viewModel.KeyboardEnable));
        }
        else if (int.Parse(viewModel.DadoJogo.Jogo.Modalidade.MaxGroup) == 1 &&
                 int.Parse(viewModel.DadoJogo.Jogo.Modalidade.MaxBet) == viewModel.DadoJogo.Jogo.NumberOnGrid.Count ||
                 (int.Parse(viewModel.DadoJogo.Jogo.Modalidade.MaxGroup) > 1 &&
                  int.Parse(viewModel.DadoJogo.Jogo.Modalidade.MaxGroup) == viewModel.TotalOnGroup &&
                  int.Parse(viewModel.DadoJogo.Jogo.Modalidade.MaxBet) == viewModel.DadoJogo.Jogo.NumberOnGrid.Count ||
                  int.Parse(viewModel.DadoJogo.Jogo.Modalidade.MinGroup) !=
                  int.Parse(viewModel.DadoJogo.Jogo.Modalidade.MaxGroup) &&
                  int.Parse(viewModel.DadoJogo.Jogo.Modalidade.MaxGroup) == viewModel.TotalOnGroup &&
                  int.Parse(viewModel.DadoJogo.Jogo.Modalidade.MaxBet) ==
                  viewModel.DadoJogo.Jogo.NumberOnGrid.Count))
        {
            randomBtn.BackgroundColor = Colors.Red;
            gridNumeros.IsEnabled = false;
            viewModel.KeyboardEnable = false;
            OnPropertyChanged(nameof(viewModel.KeyboardEnable));
        }
        else
        {
            randomBtn.BackgroundColor = DorsanorColors.Primary;
            viewModel.KeyboardEnable = true;
            OnPropertyChanged(nameof(viewModel.KeyboardEnable));
        }
    }
    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated calls harmless; both the explicit and the finalizer paths run
        // the same cleanup.
        if (!disposedValue)
        {
            utils = null;
            helper = null;
            newBtn = null;
            viewModel = null;
            gridNumeros.Children?.Clear();
            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Não altere este código. Coloque o código de limpeza no método 'Dispose(bool disposing)'
        Dispose(disposing: true);
        // Stops the finalizer from later queueing a second Dispose and clearing the binding
        // context.
        GC.SuppressFinalize(this);
        LogMessages.WriteInfo(DebugMessages.Process_Dispose);
    }
}

/*
 * Shows the lotteries allowed for a ticket as buttons and rebuilds them whenever an UpdateLots
 * message arrives. The constructor first finds the highest placement column that any game or vale
 * on the ticket needs. Each button for a lottery whose MaxPlace is below that column is disabled
 * and greyed out, and a hint is shown. Enabled buttons run the message's select command and toggle
 * their color.
 */
using MelsaBex.Config;
using MelsaBex.Model;
using MelsaBex.Resources.Styles;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.ViewModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Devices;

namespace MelsaBex.View;

public partial class LoteriaJogoPage : ContentPage, IDisposable
{
    private double wScreen;
    private List<int> maxPlaceList;
    public LoteriaJogoPage(TempStored dados)
    {
        // Converts pixels to device-independent units. For example, 1080 px at density 2.75 gives
        // about 392.7, so the button below gets about 382.7.
        wScreen = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;

        InitializeComponent();

        this.btnProcess.WidthRequest = this.wScreen - 10;
       
        btnProcess.Text = App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.CONCLUIR));
        lblDisabledLot.Text = App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.COLOCACAO_MAIOR_PERMITIDO));

        LoteriasMod.Children?.Clear();

        // Computed once, so every later UpdateLots message is checked against the same ticket
        // data.
        var maxCol = GetMaxCol(dados);

        WeakReferenceMessenger.Default.Register<UpdateLots>(this, (_, message) =>
        {
            LoteriasMod.Children?.Clear();

            // An empty list shows only the no-lottery label and leaves the panel cleared.
            if (message.Value.LoteriasPermitidas.Count == 0)
            {
                noLotLbl.IsEnabled = noLotLbl.IsVisible = true;
                return;
            }

            noLotLbl.IsEnabled = noLotLbl.IsVisible = false;

            foreach (LoteriasModel loteria in message.Value.LoteriasPermitidas)
            {
                var newBtnLot = new Button
                {
                    FontAttributes = FontAttributes.Bold,
                    Text = loteria.Desc,
                    Command = message.Value.LoteriaSelect,
                    CommandParameter = loteria,
                    BackgroundColor = DorsanorColors.Primary,
                    CornerRadius = 10,
                    HeightRequest = 50,
                    MinimumWidthRequest = 80,
                    Padding = 5,
                    Margin = 5
                };

                CheckCol(loteria, newBtnLot, maxCol);

                newBtnLot.Clicked += (sender, eventArgs) =>
                {
                    ((Button)sender).BackgroundColor = ((Button)sender).BackgroundColor != DorsanorColors.Loteria ? DorsanorColors.Loteria : DorsanorColors.Primary;
                };

                LoteriasMod.Add(newBtnLot);
            }
        });

        BindingContext = new LoteriaJogoViewModel(dados)
        {
            DataAposta = DateTime.Now
        };
    }

    private int GetMaxCol(TempStored dados)
    {
        maxPlaceList = new List<int>();

        foreach (var jogo in dados.Pule.Jogos)
        {
            // ColExt wins when positive. For example, ColExt 0 and ColFin 5 add 5.
            maxPlaceList.Add(jogo.SpecialMod.ColExt > 0 ? jogo.SpecialMod.ColExt : jogo.SpecialMod.ColFin);
        }

        foreach (var jogo in dados.Pule.Jogos)
        {
            foreach (var vale in jogo.Vales)
            {
                maxPlaceList.Add(vale.ColExt > 0 ? vale.ColExt : vale.ColFin);
            }
        }

        // Max needs at least one entry, so the ticket must have a game.
        return maxPlaceList.Max();
    }
    private void CheckCol(LoteriasModel loteria, Button newBtnLot, int maxCol)
    {
        // A MaxPlace equal to maxCol passes. MaxPlace 5 against maxCol 7 disables the button. The
        // hint grid is never hidden again here.
        if (loteria.MaxPlace < maxCol)
        {
            newBtnLot.BackgroundColor = DorsanorColors.Cancel;
            newBtnLot.TextColor = DorsanorColors.ToDarkColor(DorsanorColors.Cancel);
            newBtnLot.FontAttributes = FontAttributes.Bold;
            newBtnLot.IsEnabled = false;
            colocHintGrid.IsVisible = true;
        }
    }

    #region Dispose
    private bool disposedValue;

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated calls do nothing.
        if (!disposedValue)
        {
            maxPlaceList = null;
            LoteriasMod.Children?.Clear();
            BindingContext = null;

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

using FormsControls.Base;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelsaBex.View.KeyBoards.Card
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartaoValorRecargaPage : AnimationPage
    {

        public CartaoValorRecargaPage(string action)
        {
            InitializeComponent();
            valorLbl.Text = App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.VALOR_RECARGA));
            // "cardAmount" selects the amount mode; action is passed through unchanged.
            BindingContext = new ViewModel.CartoesViewModel("cardAmount",action);
        }

        ~CartaoValorRecargaPage()
        {
            BindingContext = null;
        }

        protected override bool OnBackButtonPressed()
        {
            // amount is static on CartoesViewModel, so it outlives this page; clearing it here
            // keeps a later amount page from starting with this one's value.
            ViewModel.CartoesViewModel.amount = 0;
            return base.OnBackButtonPressed();
        }
    }
}

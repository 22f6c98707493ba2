/*
 * Page for entering a card recharge amount, labelled from the app message table and bound to a
 * CartoesViewModel built with "cardAmount" and the caller's action.
 */
namespace MelsaBex.View.KeyBoards.Card
{
    public partial class CartaoValorRecargaPage : ContentPage
    {

        public CartaoValorRecargaPage(string action)
        {
            InitializeComponent();
            valorLbl.Text = App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.VALOR_RECARGA));
            BindingContext = new ViewModel.CartoesViewModel("cardAmount",action);
        }

        ~CartaoValorRecargaPage()
        {
            // Finalizers run off the UI thread, so clearing the binding is posted to the main
            // thread.
            MainThread.BeginInvokeOnMainThread(() => BindingContext = null);
        }

        protected override bool OnBackButtonPressed()
        {
            // The amount is static and shared, so backing out clears it for the next visit.
            ViewModel.CartoesViewModel.amount = 0;
            return base.OnBackButtonPressed();
        }
    }
}

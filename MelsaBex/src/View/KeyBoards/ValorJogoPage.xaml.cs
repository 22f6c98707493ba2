/*
 * Code-behind for a XAML page; the second constructor binds a ValorJogoViewModel built from the
 * given TempStored value.
 */
#nullable disable
namespace MelsaBex.View.KeyBoards
{
    using MelsaBex.Config;

    public partial class ValorJogoPage : IDisposable
    {
        public ValorJogoPage()
        {
            this.InitializeComponent();
        }

        public ValorJogoPage(TempStored jogo)
        {
            this.InitializeComponent();
            this.BindingContext = new ViewModel.KeyBoards.ValorJogoViewModel(jogo);
        }

        ~ValorJogoPage() => this.Dispose();

        /// <summary>
        /// Dispose only suppresses finalization and releases nothing else.
        /// </summary>
        public void Dispose() => GC.SuppressFinalize(this);
    }
}

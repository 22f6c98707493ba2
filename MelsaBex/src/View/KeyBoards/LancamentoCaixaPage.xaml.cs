/*
 * A MAUI page built from XAML and bound to a new LancamentoCaixaViewModel; Dispose only opts the
 * page out of finalization.
 */
using MelsaBex.ViewModel.KeyBoards;
using System;
using Microsoft.Maui.Controls.Xaml;

namespace MelsaBex.View.KeyBoards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LancamentoCaixaPage : ContentPage, IDisposable
    {
        public LancamentoCaixaPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model.
            BindingContext = new LancamentoCaixaViewModel();
        }

        ~LancamentoCaixaPage()
        {
            Dispose();
            // The finalizer runs off the UI thread, so clearing the binding context is queued onto
            // the main thread.
            MainThread.BeginInvokeOnMainThread(() => this.BindingContext = null);
        }

        public void Dispose()
        {
            // Once this is called, the finalizer above no longer runs for this page.
            GC.SuppressFinalize(this);
        }
    }
}

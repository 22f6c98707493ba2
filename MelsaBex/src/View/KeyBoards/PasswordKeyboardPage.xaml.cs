/*
 * Gives the page a new PasswordKeyboardViewModel as its binding context, and on finalization
 * clears that context on the main thread when the Android SDK level is above 23.
 */
using MelsaBex.View.Controls;
using MelsaBex.ViewModel.KeyBoards;
using Microsoft.Maui.Controls.Xaml;

namespace MelsaBex.View.KeyBoards;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PasswordKeyboardPage : IDisposable
{
    public PasswordKeyboardPage()
    {
        InitializeComponent();
        BindingContext = new PasswordKeyboardViewModel();
    }

    ~PasswordKeyboardPage()
    {
        Dispose();
        if ((int)Android.OS.Build.VERSION.SdkInt > 23)
        {
            // Finalizers run off the UI thread, so clearing the binding context is queued onto the
            // main thread.
            MainThread.BeginInvokeOnMainThread(() => BindingContext = null);
        }
    }

    public void Dispose()
    {
        // After an explicit Dispose call, the finalizer no longer runs.
        GC.SuppressFinalize(this);
    }
}

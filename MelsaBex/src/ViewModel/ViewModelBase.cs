using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MelsaBex.ViewModel;

/// <summary>
/// Base of the view models: property change notification, the busy flag and navigation.
/// </summary>
public class ViewModelBase : INotifyPropertyChanged
{
    private bool _isBusy;

    public event PropertyChangedEventHandler PropertyChanged;

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsNotBusy));
        }
    }

    public bool IsNotBusy => !IsBusy;

    protected void OnPropertyChanged([CallerMemberName] string name = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    /// <summary>
    /// Pushes the page and returns once it is on the stack, so the caller may change the stack after.
    /// </summary>
    protected Task PushAsync(Page page, bool animated = true) =>
        MainThread.InvokeOnMainThreadAsync(() => Application.Current.MainPage.Navigation.PushAsync(page, animated));
}

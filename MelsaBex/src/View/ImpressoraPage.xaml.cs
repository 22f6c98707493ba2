/*
 * Page whose binding context is a view model built from an optional list of paired Bluetooth
 * devices.
 */
using MelsaBex.ViewModel;
using Android.Bluetooth;

namespace MelsaBex.View;

public partial class ImpressoraPage : ContentPage
{
	public ImpressoraPage(List<BluetoothDevice> pairedDevices = null)
	{
		InitializeComponent();
        this.BindingContext = new ImpressoraPageViewModel(pairedDevices);
    }
}

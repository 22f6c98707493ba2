/*
 * Offers a fixed list of printer models and, when one is chosen through SelectCommand, stores its
 * model in frame.config, saves it with Update, then awaits printer resolution, turning any failure
 * into a snackbar and a log entry.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using static MelsaBex.Model.ConfigModel;
using MelsaBex.Services;
using MelsaBex.Shared;

namespace MelsaBex.ViewModel;

public class SelecionarImpressoraPageViewModel
{
    /// <summary>
    /// Entries appear in this order, each pairing the stored enum value with its label.
    /// </summary>
    public ObservableCollection<DeviceModelItem> Devices { get; } = new()
    {
        new DeviceModelItem(PrinterModelDevice.BLUETOOTH, "Impressoras Bluetooth"),
        new DeviceModelItem(PrinterModelDevice.X1_S30, "X1 - S30"),
        new DeviceModelItem(PrinterModelDevice.PAX, "Pax (A910, A920)"),
        new DeviceModelItem(PrinterModelDevice.ESCPOS, "Escpos (Golink, Sunmi, Gertec e outros POS)"),
        new DeviceModelItem(PrinterModelDevice.ARNY, "Arny (O1, AR-SP5)"),
        new DeviceModelItem(PrinterModelDevice.POSITIVO_L400, "Positivo (L300 / L400)")
    };

    public ICommand SelectCommand { get; }

    private readonly IUserDialogs _userDialog =
        DependencyService.Get<IUserDialogs>(); 
    
    public SelecionarImpressoraPageViewModel()
    {
        // The command parameter must be a DeviceModelItem, such as an entry of Devices.
        SelectCommand = new Command<DeviceModelItem>(SaveModelDevice);
    }

    private async void SaveModelDevice(DeviceModelItem modelDevice)
    {
        try
        {
            var helper = new Helper();
            // The model is assigned before Update so the saved config holds the new choice before
            // resolution runs.
            frame.config.ModelDevice = modelDevice.Model;
            frame.config.Update(frame.config);
            await helper.ResolvePrinterSelection();
        }
        catch (Exception ex)
        {
            // The method is async void, so this catch is where failures from saving or resolution
            // are reported.
            _userDialog.SnackbarShow("ERRO AO SALVAR INFORMAÇÕES DA IMPRESSORA"); 
            LogMessages.ReportError(ex.Message, "SaveModelDevice");
        }
    }
}

public class DeviceModelItem
{
    public PrinterModelDevice Model { get; }
    public string DisplayName { get; }

    public DeviceModelItem(PrinterModelDevice model, string displayName)
    {
        Model = model;
        DisplayName = displayName;
    }
}

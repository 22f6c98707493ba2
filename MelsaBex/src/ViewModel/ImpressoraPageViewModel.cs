using MelsaBex.Audio;
using MelsaBex.Model;
using MelsaBex.Services;
using MelsaBex.Shared;
using Android.Bluetooth;
using Microsoft.Maui.Controls;
using Command = Microsoft.Maui.Controls.Command;

namespace MelsaBex.ViewModel;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

public class ImpressoraPageViewModel
{
    public ICommand ConnectCommand { get; }

    public ObservableCollection<PrinterItemModel> Devices { get; } = new ObservableCollection<PrinterItemModel>();
    private IDynamicAlertService? _dialog = DependencyService.Get<IDynamicAlertService>();
    private readonly IUserDialogs _userDialog = DependencyService.Get<IUserDialogs>();

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="ImpressoraPageViewModel"/>.
    /// Este construtor popula a lista de dispositivos disponíveis para conexão e define o comando para conectar à impressora.
    /// </summary>
    /// <param name="pairedDevices">Lista de dispositivos Bluetooth já pareados.</param>
    /// <remarks>
    /// - Para cada dispositivo emparelhado, cria um <see cref="PrinterItemModel"/> e o adiciona à lista de dispositivos.
    /// - Define o comando <see cref="ConnectCommand"/> para o método <see cref="ConnectPrinter"/>.
    /// - Se o modelo do dispositivo for uma impressora Positivo, tenta conectar diretamente.
    /// </remarks>
    public ImpressoraPageViewModel(List<BluetoothDevice> pairedDevices)
    {
        if (pairedDevices != null)
        {
            foreach (var device in pairedDevices)
            {
                Devices.Add(new PrinterItemModel
                {
                    Name = string.IsNullOrEmpty(device.Name) ? "Impressora Interna" : device.Name,
                    Address = string.IsNullOrEmpty(device.Address) ? "Conexão Interna" : device.Address,
                    DeviceOriginal = device
                });
            }
        }

        ConnectCommand = new Microsoft.Maui.Controls.Command<PrinterItemModel>(ConnectPrinter);
        if (!frame.config.ModelDevice.IsPositivoPrinter()) return;
        // On terminals with a built-in printer, connects at once with no device; the list is still
        // filled in case it is shown.
        ConnectPrinter(null);
    }

    /// <summary>
    /// Método que tenta conectar à impressora usando o dispositivo fornecido.
    /// Exibe diálogos de progresso e sucesso/erro conforme o resultado da conexão.
    /// </summary>
    /// <param name="device">Modelo do dispositivo a ser conectado.</param>
    /// <remarks>
    /// - Exibe um diálogo de progresso enquanto a conexão está sendo tentada.
    /// - Delega a conexão ao serviço <see cref="IPrinterService.ConnectPrinter"/>.
    /// - Se a conexão for bem-sucedida, limpa a pilha de navegação e redireciona para a página raiz.
    /// - Se falhar, exibe um aviso com a mensagem de erro.
    /// - Sempre fecha o diálogo de progresso ao final da execução.
    /// - Captura e reporta exceções inesperadas durante o processo de conexão.
    /// </remarks>
    private async void ConnectPrinter(PrinterItemModel? device)
    {
        try
        {
            // Without a selected device, the call goes on only on Positivo terminals, where the
            // built-in printer is reached without a paired device.
            if (device?.DeviceOriginal == null && !frame.config.ModelDevice.IsPositivoPrinter()) return;

            await _dialog.Show("CONECTANDO IMPRESSORA...", false);
            // Short pause so the waiting dialog can appear before the connection call takes over.
            await Task.Delay(100);
            // On the built-in printer path this passes null despite the null-forgiving operator,
            // so the printer service receives no device.
            var result = await DependencyService.Get<IPrinterService>().ConnectPrinter(device?.DeviceOriginal!, frame.config.ModelDevice);
            if (result)
            {
                // Only paired devices have an address to save; the built-in printer connects with
                // nothing stored.
                if (device?.DeviceOriginal is not null)
                {
                    string address = device.Address;
                    int length = address.Length;
                    // A Bluetooth MAC in text form is 17 characters, e.g. "00:11:22:33:44:55", so
                    // only the last 17 characters of the address are kept. Addresses shorter than
                    // 17 characters give a negative index and make Substring throw, which the
                    // catch logs.
                    int startIndex = length - 17; 
                    if (!SaveBondedDevice(address.Substring(startIndex, length - startIndex)))
                    {
                        // Saving failed, so the printer is marked unpaired even though the
                        // connection succeeded, and the page stays open.
                        App.isPrinterPaired = false;
                        return;
                    }
                }

                App.isPrinterPaired = true;
                
                DependencyService.Get<IUserDialogs>().SnackbarShow("IMPRESSORA CONECTADA COM SUCESSO", AnuncioType.Sucesso);
                // Returns to the start screen only after the flag and the settings are updated.
                await Application.Current!.MainPage!.Navigation.PopToRootAsync();
            }
            else
            {
                DependencyService.Get<IUserDialogs>().SnackbarShow("ERRO AO CONECTAR IMPRESSORA", AnuncioType.Erro);
            }
        }
        catch (Exception ex)
        {
            // The method is async void, so any exception not caught here would reach the UI thread
            // and could crash the app.
            LogMessages.ReportError(ex.Message);
        }
        finally
        {
            // Runs on every exit, including the early returns after the dialog was shown.
            _dialog.Dismiss();
        }
    }

    /// <summary>
    /// Salva o endereço do dispositivo bonded nas configurações da aplicação.
    /// </summary>
    /// <param name="bondedDeviceAddress">Endereço do dispositivo a ser salvo.</param>
    /// <returns>
    /// Retorna <c>true</c> se a operação de salvar for bem-sucedida; caso contrário, retorna <c>false</c>.
    /// </returns>
    /// <remarks>
    /// Atualiza a configuração global e exibe um snackbar de erro em caso de falha.
    /// Também reporta erros para registro.
    /// </remarks>
    private bool SaveBondedDevice(string bondedDeviceAddress)
    {
        try
        {
            frame.config.BondedDeviceAddress = bondedDeviceAddress;
            frame.config.Update(frame.config);
            return true;
        }
        catch (Exception e)
        {
            _userDialog.SnackbarShow("ERRO AO SALVAR INFORMAÇÕES DA IMPRESSORA", AnuncioType.Erro);
            LogMessages.ReportError(e.Message);
            return false;
        }
    }
}

public class PrinterItemModel
{
    public string? Name { get; set; }
    public string? Address { get; set; }
    public BluetoothDevice? DeviceOriginal { get; set; }
}

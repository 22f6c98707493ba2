/*
 * Contract to set up a QR code page, then show or hide it.
 */
using Microsoft.Maui.Controls;

namespace MelsaBex.Services;

public interface IQrcodePageService
{
    void InitQrcodePage(ContentPage QrcodePage = null);
    void ShowQrcodePage(bool isReport);
    void HideQrcodePage();
}

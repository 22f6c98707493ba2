using MelsaBex.Audio;
using MelsaBex.Shared;
using MelsaBex.Shared.Models;

namespace MelsaBex.Services;

/// <summary>
/// Snackbars, alerts and cache clearing. Status picks the snackbar colour: 1 green, 2 grey, 3 red.
/// </summary>
public interface IUserDialogs
{
    void SnackbarShow(string message, int Status = 2, int length = 0);
    void SnackbarShow(string message, AnuncioType type);
    void SnackbarShow(string message, AppearanceEnum appearance);
    void SnackbarShow(string message, ToastPosition position, ToastDuration duration);
    Task ClearCacheAsync();
    void MessageSuccess(string title, string message, Action voidFunction = null);
    void AlertBoxWithFunction(string title, string question, Action positiveFunc, Action negativeFunc = null, string first = "Sim", string last = "Não");
}

/*
 * Lets callers request page and popup navigation from any thread without an exception escaping.
 * Each method checks a guard first: that a main page exists, or that the relevant stack has
 * something to pop. It then queues the real navigation on the main thread and returns without
 * awaiting it. Failures inside the queued work are logged through WriteError with one shared
 * message. The returned task completes before navigation runs, so the page is not yet shown or
 * removed when a caller's await ends.
 */
using MelsaBex.Resources.Strings;
using Mopups.Pages;
using Mopups.Services;

namespace MelsaBex.Shared;

public static class SafeNavigation
{
    public static async Task PushModalAsync(Page page, bool animated = true)
    {
        if (Microsoft.Maui.Controls.Application.Current?.MainPage == null)
        {
            return;
        }
        // The lambda is not awaited by anything, so its exceptions must be caught inside it or
        // they would go unobserved.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushModalAsync(page, animated);
            }
            catch (Exception ex)
            {
                ex.WriteError(DebugMessages.Error_NavigationAsync);
            }
        });
        
    }
    
    public static async Task PopModalAsync(bool animated = true)
    {
        if (Microsoft.Maui.Controls.Application.Current?.MainPage == null)
        {
            return;
        }

        // Skips the pop when there is no modal page to remove, so an empty stack is never popped.
        if (!Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.ModalStack.Any())
        {
            return;
        }
        
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopModalAsync(animated);
            }
            catch (Exception ex)
            {
                ex.WriteError(DebugMessages.Error_NavigationAsync);
            }
        });
        
    }
    
    public static async Task PushAsync(Page page, bool animated = true)
    {
        if (Microsoft.Maui.Controls.Application.Current?.MainPage == null)
        {
            return;
        }
        
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushAsync(page, animated);
            }
            catch (Exception ex)
            {
                ex.WriteError(DebugMessages.Error_NavigationAsync);
            }
        });
        
    }
    
    public static async Task PopAsync(bool animated = true)
    {
        // A null anywhere in the chain gives 0. A count of 1 means only the root page remains. For
        // example, [Home, Details] pops Details, while [Home] is left alone.
        if ((Microsoft.Maui.Controls.Application.Current?.MainPage?.Navigation?.NavigationStack?.Count ?? 0) <= 1)
        {
            return;
        }
        
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopAsync(animated);
            }
            catch (Exception ex)
            {
                ex.WriteError(DebugMessages.Error_NavigationAsync);
            }
        });
        
    }
   
    public static async Task PushPopupAsync(PopupPage popupPage)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                // Pushes only if no popup of the same runtime type is already open, so a repeated
                // tap cannot stack duplicates. This check runs on the main thread.
                if (!MopupService.Instance.PopupStack.All(p => p.GetType() != popupPage.GetType()))
                {
                    return;
                }
                await MopupService.Instance.PushAsync(popupPage);
            }
            catch (Exception ex)
            {
                ex.WriteError(DebugMessages.Error_NavigationAsync);
            }
        });
    }
    
    public static async Task PopPopupAsync()
    {
        // This emptiness check runs on the caller's thread, before the pop is queued.
        if (!MopupService.Instance.PopupStack.Any())
        {
            return;
        }
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                await MopupService.Instance.PopAsync(true);
            }
            catch (Exception ex)
            {
                ex.WriteError(DebugMessages.Error_NavigationAsync);
            }
        });
    }

   
    
}

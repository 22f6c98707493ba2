// Stand-in for Mopups: popup pages kept on a stack over the app's pages (the screen stand-in shows the top one first).
namespace Mopups.Pages
{
    public class PopupPage : ContentPage { }
}

namespace Mopups.Services
{
    using Mopups.Pages;

    public class MopupService
    {
        public static MopupService Instance { get; } = new();

        readonly List<PopupPage> stack = new();

        /// <summary>The open popups, the top one last.</summary>
        public IReadOnlyList<PopupPage> PopupStack { get { lock (stack) return stack.ToList(); } }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            // Hung under the window's page, as on Android: it resolves resources and gets Appearing
            // (MAUI raises it only for pages inside a window).
            page.Parent ??= (Element)Application.Current?.Windows.FirstOrDefault()?.Page ?? Application.Current;
            lock (stack) stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (stack)
            {
                if (stack.Count == 0) throw new InvalidOperationException("No popup to pop.");
                page = stack[^1];
                stack.RemoveAt(stack.Count - 1);
            }
            page.SendDisappearing();
            return Task.CompletedTask;
        }
    }
}

namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
    }
}

namespace Mopups.Droid.Implementation
{
    public static class AndroidMopups
    {
        /// <summary>Back closes the top popup if there is one (true); otherwise the activity's own handling runs (false).</summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            if (Services.MopupService.Instance.PopupStack.Count > 0)
            {
                Services.MopupService.Instance.PopAsync();
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}

// Stand-in for CommunityToolkit.Maui's Snackbar: shown as a device notice "snackbar [COLOUR] text", as the Android snackbar stand-in does.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public interface ISnackbar
    {
        Task Show(CancellationToken token = default);
    }

    public class SnackbarOptions
    {
        public Color TextColor { get; set; }
        public Color BackgroundColor { get; set; }
        public Microsoft.Maui.Font Font { get; set; }
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Snackbar : ISnackbar
    {
        public string Text { get; init; }
        public SnackbarOptions VisualOptions { get; init; }

        public static ISnackbar Make(string message, Action action = null, string actionButtonText = "OK",
            TimeSpan? duration = null, SnackbarOptions visualOptions = null, IView anchor = null) =>
            new Snackbar { Text = message, VisualOptions = visualOptions ?? new SnackbarOptions() };

        public Task Show(CancellationToken token = default)
        {
            // 003 DorsanorSnackbar's colours by name, as the Android snackbar stand-in names them; else the hex.
            var colour = VisualOptions.BackgroundColor?.ToArgbHex().ToUpperInvariant() ?? "#323232"; // Material's default
            colour = colour switch { "#008100" => "GREEN", "#494949" => "GREY", "#C00000" => "RED", _ => colour };
            AndroidStandIn.Device.Notice($"snackbar [{colour}] {Text}");
            return Task.CompletedTask;
        }
    }
}

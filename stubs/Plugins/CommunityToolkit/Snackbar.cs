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
        // The snackbar colours of 003 DorsanorSnackbar, named as the Android snackbar stand-in names them.
        static readonly Dictionary<string, string> colourNames = new()
        {
            ["#FF008100"] = "GREEN", ["#FF494949"] = "GREY", ["#FFC00000"] = "RED",
        };

        public string Text { get; init; }
        public SnackbarOptions VisualOptions { get; init; }

        public static ISnackbar Make(string message, Action action = null, string actionButtonText = "OK",
            TimeSpan? duration = null, SnackbarOptions visualOptions = null, IView anchor = null) =>
            new Snackbar { Text = message, VisualOptions = visualOptions ?? new SnackbarOptions() };

        public Task Show(CancellationToken token = default)
        {
            var hex = VisualOptions.BackgroundColor?.ToArgbHex(true);
            var colour = hex == null ? "DEFAULT" : colourNames.GetValueOrDefault(hex.ToUpperInvariant(), hex);
            AndroidStandIn.Device.Notice($"snackbar [{colour}] {Text}");
            return Task.CompletedTask;
        }
    }
}

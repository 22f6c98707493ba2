// Stand-in for Google.Android.Material.Snackbar: a short message at the bottom of the screen (a device notice).
using Java.Lang;
using Device = AndroidStandIn.Device;

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthLong = 0; // (Short -1, Indefinite -2)

        readonly string text;

        Snackbar(global::Android.Views.View parent, string text)
        {
            View = new global::Android.Views.View(parent?.Context);
            this.text = text;
        }

        /// <summary>The snackbar's own view (the app colours it).</summary>
        public global::Android.Views.View View { get; }

        public static Snackbar Make(global::Android.Views.View view, ICharSequence text, int duration) => new(view, text?.ToString());

        /// <summary>Shows "snackbar [COLOUR] text": GREEN/GREY/RED for the app's three colours, else the hex.</summary>
        public void Show()
        {
            var colour = View.BackgroundColor?.ToString() ?? "#323232"; // Material's default
            colour = colour switch { "#008100" => "GREEN", "#494949" => "GREY", "#C00000" => "RED", _ => colour };
            Device.Notice($"snackbar [{colour}] {text}");
        }
    }
}

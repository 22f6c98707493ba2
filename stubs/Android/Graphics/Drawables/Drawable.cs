// Stand-in for Android.Graphics.Drawables: Drawable and ColorDrawable.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }
}

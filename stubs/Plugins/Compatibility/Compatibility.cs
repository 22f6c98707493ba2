// Stand-in for Microsoft.Maui.Controls.Compatibility: UseMauiCompatibility and the Android renderer that wraps a MAUI element in a native view.
namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder) => builder;
    }
}

namespace Microsoft.Maui.Controls.Compatibility.Platform.Android
{
    public interface IVisualElementRenderer : IDisposable
    {
        global::Android.Views.View View { get; }
    }

    public static class Platform
    {
        /// <summary>A native view carrying the element (View.Element), so a Dialog showing it exposes the MAUI page.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, global::Android.Content.Context context) =>
            new Renderer(new global::Android.Views.View(context) { Element = element });

        sealed class Renderer(global::Android.Views.View view) : IVisualElementRenderer
        {
            public global::Android.Views.View View { get; } = view;
            public void Dispose() => View.Dispose();
        }
    }
}

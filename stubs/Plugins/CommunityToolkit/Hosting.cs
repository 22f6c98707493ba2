// Stand-in for CommunityToolkit.Maui's builder extensions, its XAML namespace and the namespaces the app only imports.
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        // The stand-in's controls need no handlers or services.
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkitCore(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core.Primitives
{
    // Only gives the namespace a type (KeyboardArrow.xaml.cs imports it).
    internal static class NamespaceMarker { }
}

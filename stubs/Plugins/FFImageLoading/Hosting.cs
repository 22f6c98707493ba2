// Stand-in for FFImageLoading.Maui's builder extension (the app uses no FFImageLoading control).
namespace FFImageLoading.Maui;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseFFImageLoading(this MauiAppBuilder builder) => builder;
}

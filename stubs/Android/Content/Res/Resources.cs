// Stand-in for Android.Content.Res: the app's packaged assets and its resource configuration.
namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        /// <summary>Opens an asset: the app ships them as files in the Assets folder next to its assembly.</summary>
        public Stream Open(string fileName)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            if (!File.Exists(path)) throw new Java.IO.IOException(fileName); // Android: FileNotFoundException
            return File.OpenRead(path);
        }
    }

    public class Resources : Java.Lang.Object
    {
        public Configuration Configuration { get; } = new();
    }

    public class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;
    }
}

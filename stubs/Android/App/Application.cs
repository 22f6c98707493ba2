// Stand-in for Android.App.Application: the process-wide application object and its static Context.
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public class Application : Context
    {
        static Context context;

        public Application() { }
        public Application(IntPtr handle, JniHandleOwnership ownership) { Handle = handle; }

        /// <summary>The application context: the Application being created or running (a plain one before that).</summary>
        public static Context Context => context ??= new Application();

        public override Context ApplicationContext => Context;

        public virtual void OnCreate() => context = this;
    }
}

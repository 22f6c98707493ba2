// Stand-in for Android.App.Activity: the app's screen (the one MAUI window) with its lifecycle hooks.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidStandIn;
using Device = AndroidStandIn.Device;
using View = Android.Views.View;
using Window = Android.Views.Window;

namespace Android.App
{
    public class Activity : Context
    {
        readonly Dictionary<int, View> views = new();

        public Activity()
        {
            Window = new Window(this);
            FragmentManager = new FragmentManager(this);
        }

        public override Context ApplicationContext => Application.Context;
        public Window Window { get; }
        public FragmentManager FragmentManager { get; }

        /// <summary>The focused native view: none, MAUI draws everything.</summary>
        public View CurrentFocus => null;

        /// <summary>Views of the activity by id; Android.Resource.Id.Content is the root content view.</summary>
        public View FindViewById(int id)
        {
            lock (views)
            {
                if (!views.TryGetValue(id, out var view) && id == Android.Resource.Id.Content)
                    views[id] = view = new Android.Views.ViewGroup(this);
                return view;
            }
        }

        public void RunOnUiThread(Action action) => Ui.Post(action);

        /// <summary>What the system does to create the activity (the AndroidHost calls it).</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        /// <summary>What the system does when the activity goes away (the AndroidHost calls it).</summary>
        public void PerformDestroy() => OnDestroy();

        protected virtual void OnCreate(Bundle savedInstanceState) => Device.CurrentActivity = this;
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy()
        {
            if (Device.CurrentActivity == this) Device.CurrentActivity = null;
        }
        public virtual void OnUserInteraction() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>Nothing left to go back to: Android would finish the activity (the app goes to the background).</summary>
        public virtual void OnBackPressed() => Device.Log("activity: back pressed, activity finishes");
    }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }
}

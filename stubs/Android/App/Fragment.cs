// Stand-in for Android.App fragments: FragmentManager/FragmentTransaction and DialogFragment, whose dialog
// is shown through the device's dialog list.
using Android.OS;
using AndroidStandIn;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        public Bundle Arguments { get; set; }
        public Activity Activity { get; internal set; }
        internal string Tag { get; set; }
    }

    public class DialogFragment : Fragment
    {
        FragmentManager manager;
        Dialog dialog;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new(Activity);

        /// <summary>Adds the fragment under the tag and shows its dialog (on the UI thread, as a commit does).</summary>
        public void Show(FragmentManager manager, string tag)
        {
            this.manager = manager;
            Activity = manager.Activity;
            Tag = tag;
            // Here the tag lookup finds the fragment at once, while Android's show commits a
            // transaction that runs later.
            manager.Add(this);
            Ui.Post(() =>
            {
                if (this.manager == null) return; // dismissed before it came up
                dialog = OnCreateDialog(null);
                dialog?.Show();
            });
        }

        public void Dismiss()
        {
            var m = manager;
            manager = null;
            m?.Remove(this);
            Ui.Post(() => dialog?.Dismiss());
        }
    }

    public sealed class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> fragments = new();
        internal FragmentManager(Activity activity) { Activity = activity; }
        internal Activity Activity { get; }

        internal void Add(Fragment f) { lock (fragments) fragments.Add(f); }
        internal void Remove(Fragment f) { lock (fragments) fragments.Remove(f); }

        public FragmentTransaction BeginTransaction() => new(this);

        public Fragment FindFragmentByTag(string tag)
        {
            lock (fragments) return fragments.LastOrDefault(f => f.Tag == tag);
        }
    }

    /// <summary>Changes to the fragments, applied by Commit.</summary>
    public sealed class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Fragment> removals = new();
        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Remove(Fragment fragment) { removals.Add(fragment); return this; }
        public FragmentTransaction DisallowAddToBackStack() => this;

        public int Commit()
        {
            // Removals apply at once here, and 0 comes back, while Android applies commits later
            // and returns a negative number when there is no back stack entry.
            foreach (var f in removals)
                if (f is DialogFragment d) d.Dismiss(); else manager.Remove(f);
            return 0;
        }
    }
}

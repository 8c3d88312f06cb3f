// Stand-in for Android.App: application, activities with their lifecycle, fragments, services,
// the task stack builder, pending intents and notifications, run on the Device stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public Type ParentActivity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
        }

        public string Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
        }

        public string[] Categories { get; set; }
    }

    public class Application : Context
    {
        public Application(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public static Context Context
        {
            get { return Device.App; }
        }

        public static SynchronizationContext SynchronizationContext
        {
            get { return Device.UiContext; }
        }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        private readonly List<Fragment> _fragments = new List<Fragment>();
        private FragmentManager _fragmentManager;

        public Intent Intent { get; set; }
        public IMenu Menu { get; private set; }
        public bool IsResumed { get; private set; }
        public View ContentView { get; private set; }

        public virtual string ScreenTitle
        {
            get
            {
                var attribute = (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute));
                return attribute == null ? GetType().Name : attribute.Label;
            }
        }

        public LayoutInflater LayoutInflater
        {
            get { return Android.Views.LayoutInflater.From(this); }
        }

        public MenuInflater MenuInflater
        {
            get { return new MenuInflater(this); }
        }

        public FragmentManager FragmentManager
        {
            get { return _fragmentManager ?? (_fragmentManager = new FragmentManager(this)); }
        }

        public IEnumerable<Fragment> Fragments
        {
            get { return _fragments; }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public void SetContentView(int layoutResId)
        {
            var content = new Android.Widget.FrameLayout(this) { Id = Android.Resource.Id.Content };
            LayoutInflater.From(this).Inflate(layoutResId, content, true);
            ContentView = content;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return ContentView.FindViewById<T>(id);
        }

        public void Finish()
        {
            Device.Finish(this);
        }

        internal void PerformCreate(Intent intent)
        {
            Intent = intent;
            ContentView = new Android.Widget.FrameLayout(this) { Id = Android.Resource.Id.Content };
            // OnCreate always gets a null bundle in this stub, unlike Android, which passes the
            // saved state when an activity is recreated.
            OnCreate(null);
            PerformResume(true);
        }

        internal void PerformResume(bool first)
        {
            OnStart();
            if (first)
            {
                OnPostCreate(null);
            }
            OnResume();
            IsResumed = true;
            foreach (var fragment in _fragments.Where(f => !f.IsResumed).ToList())
            {
                fragment.PerformResume();
            }
            if (first)
            {
                Menu = new Menu();
                OnCreateOptionsMenu(Menu);
            }
        }

        internal void PerformStop()
        {
            // Here stopping calls OnStop alone and only clears the fragments' resumed flags.
            // Android calls OnPause first and runs each fragment's pause and stop callbacks.
            if (IsResumed)
            {
                IsResumed = false;
                foreach (var fragment in _fragments)
                {
                    fragment.IsResumed = false;
                }
                OnStop();
            }
        }

        /// <summary>
        /// Creates the fragment's view in the container; a resumed activity resumes it at once.
        /// </summary>
        internal View AttachFragment(Fragment fragment, ViewGroup container)
        {
            fragment.Activity = this;
            _fragments.Add(fragment);
            // The fragment gets OnCreate and OnCreateView with null state and then OnResume.
            // Android also runs its attach, activity-created and start callbacks in between.
            fragment.OnCreate(null);
            var view = fragment.OnCreateView(LayoutInflater.From(this), container, null);
            fragment.View = view;
            if (IsResumed)
            {
                fragment.PerformResume();
            }
            return view;
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Bundle Arguments { get; set; }
        public View View { get; internal set; }
        public bool IsResumed { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public void StartActivity(Intent intent)
        {
            Activity.StartActivity(intent);
        }

        internal void PerformResume()
        {
            IsResumed = true;
            OnResume();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity _activity;

        internal FragmentManager(Activity activity)
        {
            _activity = activity;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(_activity);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly Activity _activity;
        private readonly List<Action> _operations = new List<Action>();

        internal FragmentTransaction(Activity activity)
        {
            _activity = activity;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _operations.Add(() =>
            {
                var container = _activity.FindViewById<ViewGroup>(containerViewId);
                // All views in the container are removed here, while Android's replace removes
                // only the fragments added to that container.
                container.RemoveAllViews();
                container.AddView(_activity.AttachFragment(fragment, container));
            });
            return this;
        }

        /// <summary>
        /// As on a phone, the transaction runs later on the main thread.
        /// </summary>
        public int Commit()
        {
            foreach (var operation in _operations)
            {
                Device.Post(operation);
            }
            // Always 0 here. Android returns the back stack entry id, or a negative number when
            // the transaction was not added to the back stack.
            return 0;
        }
    }

    public class Service : Context
    {
    }

    public class TaskStackBuilder : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly List<Intent> _intents = new List<Intent>();

        private TaskStackBuilder(Context context)
        {
            _context = context;
        }

        public static TaskStackBuilder Create(Context context)
        {
            return new TaskStackBuilder(context);
        }

        public TaskStackBuilder AddNextIntent(Intent nextIntent)
        {
            _intents.Add(nextIntent);
            return this;
        }

        /// <summary>
        /// Adds the parents that the activities' attributes name first.
        /// </summary>
        public TaskStackBuilder AddNextIntentWithParentStack(Intent nextIntent)
        {
            var parents = new List<Intent>();
            var attribute = (ActivityAttribute)Attribute.GetCustomAttribute(nextIntent.Component, typeof(ActivityAttribute));
            while (attribute != null && attribute.ParentActivity != null)
            {
                parents.Insert(0, new Intent(_context, attribute.ParentActivity));
                attribute = (ActivityAttribute)Attribute.GetCustomAttribute(attribute.ParentActivity, typeof(ActivityAttribute));
            }
            _intents.AddRange(parents);
            _intents.Add(nextIntent);
            return this;
        }

        public void StartActivities()
        {
            Device.StartActivities(_intents.ToList());
        }

        /// <summary>
        /// The request code and flags are ignored here, so a OneShot intent can be sent again,
        /// unlike on Android.
        /// </summary>
        public PendingIntent GetPendingIntent(int requestCode, PendingIntentFlags flags)
        {
            return new PendingIntent(_intents.ToList());
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824
    }

    public class PendingIntent : Java.Lang.Object
    {
        private readonly List<Intent> _intents;

        internal PendingIntent(List<Intent> intents)
        {
            _intents = intents;
        }

        public void Send()
        {
            Device.StartActivities(_intents);
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public int Number { get; internal set; }
        public string BigTitle { get; internal set; }
        public List<string> Lines { get; internal set; }
        public string Summary { get; internal set; }
        public Android.Net.Uri Sound { get; internal set; }
        public int Defaults { get; internal set; }
        public Android.Graphics.Bitmap LargeIcon { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public bool AutoCancel { get; internal set; }

        public override string ToString()
        {
            return string.Format("{0} | {1} | Anzahl {2} | Zeilen: {3}{4} | Ton: {5} | Vibration: {6} | Bild: {7}",
                Title, Text, Number, string.Join(" / ", Lines), Summary == null ? "" : " | " + Summary,
                Sound == null ? "aus" : Sound.ToString(), (Defaults & (int)NotificationDefaults.Vibrate) != 0 ? "an" : "aus",
                LargeIcon == null ? "keins" : LargeIcon.Width + "x" + LargeIcon.Height);
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        public void Notify(int id, Notification notification)
        {
            lock (Device.Notifications)
            {
                Device.Notifications.RemoveAll(n => n.Key == id);
                Device.Notifications.Add(new KeyValuePair<int, Notification>(id, notification));
            }
            Device.Event("Benachrichtigung: " + notification);
        }

        public void Cancel(int id)
        {
            lock (Device.Notifications)
            {
                Device.Notifications.RemoveAll(n => n.Key == id);
            }
        }
    }
}

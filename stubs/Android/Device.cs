// Stand-in for the phone's system side: the main thread's loop, the app's resources and manifest,
// the task of activities, the notification shade, and the record of what the device showed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Runtime
{
    public static class Device
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        public static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";

        private static readonly List<string> _events = new List<string>();
        private static UiLoop _ui;

        public static Assembly AppAssembly { get; private set; }
        public static string DataDirectory { get; private set; }
        public static XDocument Manifest { get; private set; }
        public static Application App { get; set; }
        public static SynchronizationContext UiContext { get { return _ui; } }
        public static readonly ConcurrentQueue<Action> WhenIdle = new ConcurrentQueue<Action>();

        /// <summary>
        /// The task: the intents of its activities, bottom first; an activity is created when it
        /// first comes to the top.
        /// </summary>
        public static readonly List<Intent> Task = new List<Intent>();
        public static readonly List<KeyValuePair<int, Notification>> Notifications = new List<KeyValuePair<int, Notification>>();
        internal static readonly Dictionary<string, SharedPreferences> Preferences = new Dictionary<string, SharedPreferences>();

        public static string PackageName
        {
            get { return Manifest.Root.Attribute("package").Value; }
        }

        public static void Boot(Assembly appAssembly, string dataDirectory)
        {
            AppAssembly = appAssembly;
            DataDirectory = dataDirectory;
            Directory.CreateDirectory(dataDirectory);
            Manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"));
            Task.Clear();
            Notifications.Clear();
            Preferences.Clear();
            while (WhenIdle.TryDequeue(out _)) { }
            TakeEvents();
            _ui = new UiLoop();
        }

        public static void Shutdown()
        {
            _ui.Stop();
        }

        public static void Event(string text)
        {
            lock (_events)
            {
                _events.Add(text);
            }
        }

        public static List<string> TakeEvents()
        {
            lock (_events)
            {
                var events = _events.ToList();
                _events.Clear();
                return events;
            }
        }

        public static void Post(Action action)
        {
            _ui.Post(_ => action(), null);
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it; its exception comes back here.
        /// </summary>
        public static void Run(Action action)
        {
            Exception error = null;
            _ui.Send(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
            }, null);
            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Waits until nothing is queued, no async handler runs and the loop was quiet for the given
        /// time; then hands over what waits for that moment (on a worker thread) and waits again.
        /// </summary>
        public static void WaitIdle(int quietMilliseconds)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline)
            {
                if (_ui.IsIdle(quietMilliseconds))
                {
                    Action action;
                    if (!WhenIdle.TryDequeue(out action))
                    {
                        return;
                    }
                    System.Threading.Tasks.Task.Run(action).Wait();
                    _ui.Touch();
                }
                Thread.Sleep(20);
            }
        }

        public static Type ResourceClass(string kind)
        {
            var designer = AppAssembly.GetCustomAttribute<ResourceDesignerAttribute>();
            return AppAssembly.GetType(designer.FullName + "+" + kind);
        }

        public static int ResourceId(string kind, string name)
        {
            var field = ResourceClass(kind).GetField(name);
            if (field == null)
            {
                throw new InvalidOperationException("No resource " + kind + "." + name);
            }
            return (int)field.GetValue(null);
        }

        public static string ResourceName(string kind, int id)
        {
            var field = ResourceClass(kind).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)
                ?? typeof(Android.Resource).GetNestedType(kind).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id);
            return field == null ? null : field.Name;
        }

        /// <summary>
        /// Reads Resources/folder/name.xml for the resource id of that kind.
        /// </summary>
        public static XElement ResourceXml(string folder, string kind, int id)
        {
            string name = ResourceName(kind, id);
            if (name == null)
            {
                throw new InvalidOperationException("No resource " + kind + " with id " + id);
            }
            return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", folder, name + ".xml")).Root;
        }

        public static Activity TopActivity
        {
            get { return Task.Count == 0 ? null : Task[Task.Count - 1].Activity; }
        }

        internal static void StartActivity(Intent intent)
        {
            Post(() =>
            {
                var top = TopActivity;
                if (top != null)
                {
                    top.PerformStop();
                }
                Task.Add(intent);
                Create(intent);
            });
        }

        /// <summary>
        /// Puts the intents in place of the task; only the top one starts now.
        /// </summary>
        internal static void StartActivities(IList<Intent> intents)
        {
            Post(() =>
            {
                foreach (var entry in Task.Where(i => i.Activity != null))
                {
                    entry.Activity.PerformStop();
                }
                Task.Clear();
                Task.AddRange(intents);
                Create(intents.Last());
            });
        }

        internal static void Finish(Activity activity)
        {
            Post(() =>
            {
                var entry = Task.FirstOrDefault(i => i.Activity == activity);
                if (entry == null)
                {
                    return;
                }
                bool wasTop = entry == Task.Last();
                Task.Remove(entry);
                activity.PerformStop();
                if (wasTop && Task.Count > 0)
                {
                    var top = Task.Last();
                    if (top.Activity == null)
                    {
                        Create(top);
                    }
                    else
                    {
                        top.Activity.PerformResume(false);
                    }
                }
            });
        }

        private static void Create(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            intent.Activity = activity;
            activity.PerformCreate(intent);
        }

        private class UiLoop : SynchronizationContext
        {
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
            private readonly Thread _thread;
            private int _operations;
            private bool _busy;
            private DateTime _lastActivity = DateTime.UtcNow;

            public UiLoop()
            {
                _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                _thread.Start();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                // After Stop, posted work is dropped without notice, where Android's Handler.post
                // would return false.
                if (!_queue.IsAddingCompleted)
                {
                    _queue.Add(() => d(state));
                }
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == _thread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Post(_ =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    }, null);
                    done.Wait();
                }
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref _operations);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref _operations);
                Touch();
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            public bool IsIdle(int quietMilliseconds)
            {
                return _queue.Count == 0 && !_busy && _operations == 0 && (DateTime.UtcNow - _lastActivity).TotalMilliseconds > quietMilliseconds;
            }

            public void Touch()
            {
                _lastActivity = DateTime.UtcNow;
            }

            public void Stop()
            {
                _queue.CompleteAdding();
            }

            private void Loop()
            {
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    _busy = true;
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        // A crash in a queued action is recorded and the loop goes on with the
                        // next one, while on Android an uncaught exception on the main thread ends
                        // the app.
                        Event("Absturz: " + e.GetType().Name + ": " + e.Message);
                        Console.Error.WriteLine(e);
                    }
                    _busy = false;
                    Touch();
                }
            }
        }
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
        }
    }
}

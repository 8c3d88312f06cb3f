// Stand-in for Android.Content (context, intents, shared preferences kept in the device's data
// folder) and Android.Content.PM (the package's version from the manifest).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Newtonsoft.Json;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public Context ApplicationContext
        {
            get { return Device.App; }
        }

        public string PackageName
        {
            get { return Device.PackageName; }
        }

        public Android.Content.PM.PackageManager PackageManager
        {
            get { return new Android.Content.PM.PackageManager(); }
        }

        /// <summary>
        /// The mode argument is ignored, so every file behaves as private to the app, which is what
        /// Android's MODE_PRIVATE gives.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferences.Get(name);
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            // Only the notification service exists here; any other service name gives null, where
            // Android would return that system service.
            return name == NotificationService ? NotificationManager.Instance : null;
        }

        /// <summary>
        /// An intent for one of the app's activities starts it; one for another app is shown as
        /// handed over, unless no app on the device takes it.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            // Only an intent with a component opens an activity; action intents are not matched
            // against the app's intent filters as Android would match them.
            if (intent.Component != null)
            {
                Device.StartActivity(intent);
                return;
            }
            // Only a market URI throws ActivityNotFoundException; any other implicit intent is
            // just recorded as an event and reported as handled, where Android would resolve it
            // against the installed apps and throw if none matches.
            if (intent.Data != null && intent.Data.Scheme == "market")
            {
                throw new ActivityNotFoundException("No Activity found to handle " + intent.Data);
            }
            Device.Event("Intent: " + intent);
        }
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public string Permission { get; set; }
    }

    public class BroadcastReceiver : Java.Lang.Object
    {
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        private const string ActionChooser = "android.intent.action.CHOOSER";

        private Intent _target;
        private string _chooserTitle;
        private string _type;

        /// <summary>
        /// The context is ignored, unlike Android, which takes the package name from it.
        /// </summary>
        public Intent(Context context, System.Type type)
        {
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public System.Type Component { get; private set; }
        public Bundle Extras { get; } = new Bundle();
        internal Activity Activity { get; set; }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser) { _target = target, _chooserTitle = title };
        }

        public Intent PutExtra(string name, string value)
        {
            Extras.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            Extras.PutInt(name, value);
            return this;
        }

        public string GetStringExtra(string name)
        {
            return Extras.GetString(name);
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return Extras.GetInt(name, defaultValue);
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            _type = type;
            return this;
        }

        /// <summary>
        /// The text is the form this stub records as an event, not Android's "Intent { act=... }"
        /// form.
        /// </summary>
        public override string ToString()
        {
            if (_target != null)
            {
                return string.Format("Auswahl \"{0}\": {1}", _chooserTitle, _target);
            }
            var parts = new List<string> { Action };
            if (Data != null)
            {
                parts.Add(Data.ToString());
            }
            if (_type != null)
            {
                parts.Add(_type);
            }
            parts.AddRange(Extras.Keys.Select(key => key + "=" + Extras.Get(key)));
            return string.Join(" ", parts);
        }
    }

    public interface ISharedPreferences
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    /// <summary>
    /// One preferences file of the app, kept as JSON in the device's data folder.
    /// </summary>
    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly string _path;
        private readonly Dictionary<string, object> _values;
        private readonly Dictionary<string, object> _edits = new Dictionary<string, object>();

        private SharedPreferences(string name)
        {
            _path = Path.Combine(Device.DataDirectory, "shared_prefs", name + ".json");
            _values = File.Exists(_path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(_path))
                : new Dictionary<string, object>();
        }

        internal static SharedPreferences Get(string name)
        {
            lock (Device.Preferences)
            {
                SharedPreferences preferences;
                if (!Device.Preferences.TryGetValue(name, out preferences))
                {
                    preferences = new SharedPreferences(name);
                    Device.Preferences.Add(name, preferences);
                }
                return preferences;
            }
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (_values)
                {
                    return new Dictionary<string, object>(_values);
                }
            }
        }

        public bool Contains(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        public ISharedPreferencesEditor Edit()
        {
            // Every Edit returns this same object, so uncommitted puts are shared by all editors
            // of the file and seen by any of them; on Android each Edit gives a separate editor.
            return this;
        }

        private object Get(string key, object defValue)
        {
            lock (_values)
            {
                object value;
                return _values.TryGetValue(key, out value) ? value : defValue;
            }
        }

        public bool GetBoolean(string key, bool defValue)
        {
            return (bool)Get(key, defValue);
        }

        public int GetInt(string key, int defValue)
        {
            return Convert.ToInt32(Get(key, defValue));
        }

        public long GetLong(string key, long defValue)
        {
            return Convert.ToInt64(Get(key, defValue));
        }

        public string GetString(string key, string defValue)
        {
            return (string)Get(key, defValue);
        }

        private ISharedPreferencesEditor Put(string key, object value)
        {
            lock (_edits)
            {
                _edits[key] = value;
            }
            return this;
        }

        public ISharedPreferencesEditor PutBoolean(string key, bool value)
        {
            return Put(key, value);
        }

        public ISharedPreferencesEditor PutInt(string key, int value)
        {
            return Put(key, value);
        }

        public ISharedPreferencesEditor PutLong(string key, long value)
        {
            return Put(key, value);
        }

        /// <summary>
        /// A null value is stored as null, while Android's putString removes the key when given
        /// null.
        /// </summary>
        public ISharedPreferencesEditor PutString(string key, string value)
        {
            return Put(key, value);
        }

        public bool Commit()
        {
            lock (_values)
            {
                lock (_edits)
                {
                    foreach (var edit in _edits)
                    {
                        _values[edit.Key] = edit.Value;
                    }
                    _edits.Clear();
                }
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                // A failed write throws here, and a finished Commit always returns true, whereas
                // Android's Commit reports a failed write by returning false.
                File.WriteAllText(_path, JsonConvert.SerializeObject(_values, Formatting.Indented));
            }
            return true;
        }
    }
}

namespace Android.Content.PM
{
    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // The package name and flags are ignored: the version always comes from the app's own
            // manifest, and no NameNotFoundException is thrown for an unknown package.
            return new PackageInfo { VersionName = Device.Manifest.Root.Attribute(Device.AndroidNs + "versionName").Value };
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal IEnumerable<string> Keys
        {
            get { return _values.Keys; }
        }

        internal object Get(string key)
        {
            return _values[key];
        }

        public void PutString(string key, string value)
        {
            _values[key] = value;
        }

        public void PutInt(string key, int value)
        {
            _values[key] = value;
        }

        public string GetString(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value as string : null;
        }

        public int GetInt(string key, int defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                // Always reports API level 24, whatever the host.
                get { return BuildVersionCodes.N; }
            }
        }
    }
}

namespace Android.Content.Res
{
    internal static class Resources
    {
    }
}

namespace Android.Provider
{
    internal static class Settings
    {
    }
}

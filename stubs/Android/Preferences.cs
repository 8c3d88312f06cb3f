// Stand-in for Android.Preferences: a preference screen read from the app's XML, each preference
// kept under its key in the shared preferences file that the PreferenceManager names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Preferences
{
    public class Preference : Java.Lang.Object
    {
        private Java.Lang.Object _defaultValue;

        public Preference(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// The attributes are ignored; Android would read key, title and the like from them, while
        /// here the fragment sets those from the XML.
        /// </summary>
        public Preference(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public Context Context { get; private set; }
        internal PreferenceManager Manager { get; private set; }
        public string Key { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }

        public Java.Lang.ICharSequence TitleFormatted
        {
            set { Title = value.ToString(); }
        }

        protected ISharedPreferences SharedPreferences
        {
            get { return Manager == null || Key == null ? null : Manager.SharedPreferences; }
        }

        public void SetDefaultValue(Java.Lang.Object defaultValue)
        {
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// What the user does with it: a checkbox is ticked, a dialog set to the value, any other
        /// preference takes the value.
        /// </summary>
        public virtual void Change(string value)
        {
            PersistString(value);
        }

        internal virtual void Attach(PreferenceManager manager)
        {
            Manager = manager;
            if (SharedPreferences != null && SharedPreferences.Contains(Key))
            {
                OnSetInitialValue(true, null);
            }
            else if (_defaultValue != null)
            {
                OnSetInitialValue(false, _defaultValue);
            }
        }

        protected virtual void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
        }

        protected bool CallChangeListener(Java.Lang.Object newValue)
        {
            // Always accepts the change, where Android calls the preference's change listener and
            // returns its answer.
            return true;
        }

        protected bool PersistString(string value)
        {
            if (SharedPreferences == null)
            {
                return false;
            }
            SharedPreferences.Edit().PutString(Key, value).Commit();
            return true;
        }

        protected string GetPersistedString(string defaultReturnValue)
        {
            return SharedPreferences == null ? defaultReturnValue : SharedPreferences.GetString(Key, defaultReturnValue);
        }

        public virtual string Describe()
        {
            return Title + ": " + (Summary ?? GetPersistedString(_defaultValue == null ? "" : (string)_defaultValue));
        }
    }

    public class CheckBoxPreference : Preference
    {
        private bool _checked;

        public CheckBoxPreference(Context context) : base(context)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                if (SharedPreferences != null)
                {
                    SharedPreferences.Edit().PutBoolean(Key, value).Commit();
                }
            }
        }

        public override void Change(string value)
        {
            Checked = !Checked;
        }

        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            // When no value is stored, the default must be a bool, as the fragment's reader
            // provides for checkboxes.
            Checked = restorePersistedValue ? SharedPreferences.GetBoolean(Key, _checked) : (bool)defaultValue.Value;
        }

        public override string Describe()
        {
            return (Checked ? "[x] " : "[ ] ") + Title;
        }
    }

    public class RingtonePreference : Preference
    {
        public RingtonePreference(Context context) : base(context)
        {
        }
    }

    public class DialogPreference : Preference
    {
        public DialogPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Opens the dialog, sets its view to the value and closes it with OK.
        /// </summary>
        public override void Change(string value)
        {
            var view = OnCreateDialogView();
            OnBindDialogView(view);
            var picker = view as TimePicker;
            if (picker != null)
            {
                picker.Hour = int.Parse(value.Split(':')[0]);
                picker.Minute = int.Parse(value.Split(':')[1]);
            }
            OnDialogClosed(true);
        }

        protected virtual View OnCreateDialogView()
        {
            return null;
        }

        protected virtual void OnBindDialogView(View view)
        {
        }

        protected virtual void OnDialogClosed(bool positiveResult)
        {
        }
    }

    public class PreferenceGroup : Preference
    {
        public PreferenceGroup(Context context) : base(context)
        {
        }

        public List<Preference> Preferences { get; } = new List<Preference>();

        public bool AddPreference(Preference preference)
        {
            Preferences.Add(preference);
            if (Manager != null)
            {
                preference.Attach(Manager);
            }
            return true;
        }

        internal override void Attach(PreferenceManager manager)
        {
            base.Attach(manager);
            foreach (var preference in Preferences)
            {
                preference.Attach(manager);
            }
        }

        internal Preference Find(string key)
        {
            foreach (var preference in Preferences)
            {
                var found = preference.Key == key ? preference : (preference as PreferenceGroup)?.Find(key);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public override string Describe()
        {
            return Title + ":";
        }
    }

    public class PreferenceScreen : PreferenceGroup
    {
        public PreferenceScreen(Context context) : base(context)
        {
        }
    }

    public class PreferenceManager : Java.Lang.Object
    {
        public string SharedPreferencesName { get; set; }

        public ISharedPreferences SharedPreferences
        {
            get { return Android.Content.SharedPreferences.Get(SharedPreferencesName ?? Device.PackageName + "_preferences"); }
        }
    }

    /// <summary>
    /// The view of a preference fragment: its preference screen.
    /// </summary>
    public class PreferenceListView : View
    {
        public PreferenceListView(Context context, PreferenceScreen screen) : base(context)
        {
            Screen = screen;
        }

        public PreferenceScreen Screen { get; private set; }
    }

    public class PreferenceFragment : Android.App.Fragment
    {
        private PreferenceScreen _screen;

        public PreferenceManager PreferenceManager { get; } = new PreferenceManager();

        public void AddPreferencesFromResource(int preferencesResId)
        {
            _screen = new PreferenceScreen(Activity);
            // The id is looked up among the Layout resources and its file read from
            // Resources/layout, so a screen kept under res/xml, as Android apps usually keep it,
            // is not found here.
            Read(Device.ResourceXml("layout", "Layout", preferencesResId), _screen);
            _screen.Attach(PreferenceManager);
        }

        public Preference FindPreference(string key)
        {
            return _screen.Find(key);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Gives a view that only holds the screen, instead of Android's list of preference
            // rows.
            return new PreferenceListView(Activity, _screen);
        }

        private void Read(XElement element, PreferenceGroup group)
        {
            foreach (var child in element.Elements())
            {
                var type = LayoutInflater.FindType(child.Name.LocalName, "Android.Preferences");
                var attributes = new XmlAttributeSet(child);
                var preference = (Preference)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
                    ? Activator.CreateInstance(type, Activity, attributes)
                    : Activator.CreateInstance(type, Activity));
                preference.Key = (string)child.Attribute(Device.AndroidNs + "key");
                preference.Title = (string)child.Attribute(Device.AndroidNs + "title");
                preference.Summary = (string)child.Attribute(Device.AndroidNs + "summary") ?? preference.Summary;
                var defaultValue = (string)child.Attribute(Device.AndroidNs + "defaultValue");
                if (defaultValue != null)
                {
                    preference.SetDefaultValue(preference is CheckBoxPreference ? (Java.Lang.Object)bool.Parse(defaultValue) : defaultValue);
                }
                group.AddPreference(preference);
                if (preference is PreferenceGroup)
                {
                    Read(child, (PreferenceGroup)preference);
                }
            }
        }

        private class XmlAttributeSet : IAttributeSet
        {
            private readonly List<XAttribute> _attributes;

            public XmlAttributeSet(XElement element)
            {
                _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
            }

            public int AttributeCount
            {
                get { return _attributes.Count; }
            }

            public string GetAttributeName(int index)
            {
                return _attributes[index].Name.LocalName;
            }

            public string GetAttributeValue(int index)
            {
                return _attributes[index].Value;
            }
        }
    }
}

// Stand-in for Android.Views: views and view groups, layouts and menus read from the app's
// Resources XML at run time, each element becoming the stand-in view of that name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; private set; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ViewGroup Parent { get; internal set; }

        public event EventHandler Click;

        public bool HasClickListener
        {
            get { return Click != null; }
        }

        public void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public View FindViewById(int id)
        {
            return FindView(id);
        }

        internal virtual View FindView(int id)
        {
            return Id == id ? this : null;
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();
        private bool _layoutPending;

        public ViewGroup(Context context) : base(context)
        {
        }

        public IList<View> Children
        {
            get { return _children; }
        }

        public void AddView(View child)
        {
            // A child that already has a parent is not checked for, unlike Android, which throws
            // IllegalStateException in that case.
            child.Parent = this;
            _children.Add(child);
        }

        public void RemoveAllViews()
        {
            // Removed children keep their Parent here, unlike Android, where it becomes null.
            _children.Clear();
        }

        /// <summary>
        /// As on a phone, the layout runs later on the main thread, once for the changes before it.
        /// </summary>
        public void RequestLayout()
        {
            if (!_layoutPending)
            {
                _layoutPending = true;
                Device.Post(() =>
                {
                    _layoutPending = false;
                    OnLayout();
                });
            }
        }

        protected virtual void OnLayout()
        {
        }

        internal override View FindView(int id)
        {
            return base.FindView(id) ?? _children.Select(c => c.FindView(id)).FirstOrDefault(v => v != null);
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context _context;

        private LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(Device.ResourceXml("layout", "Layout", resource));
            if (attachToRoot && root != null)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        internal static Type FindType(string element, params string[] namespaces)
        {
            if (element.Contains("."))
            {
                var appType = Device.AppAssembly.GetType(element);
                if (appType != null)
                {
                    return appType;
                }
                // android.support.v4.widget.DrawerLayout is Android.Support.V4.Widget.DrawerLayout
                element = string.Join(".", element.Split('.').Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1)));
                return typeof(View).Assembly.GetType(element, true);
            }
            return namespaces.Select(n => typeof(View).Assembly.GetType(n + "." + element)).First(t => t != null);
        }

        private View Create(XElement element)
        {
            var type = FindType(element.Name.LocalName, "Android.Widget", "Android.Views", "Android.Webkit");
            var view = (View)Activator.CreateInstance(type, _context);
            var id = (string)element.Attribute(Device.AndroidNs + "id");
            if (id != null)
            {
                view.Id = Device.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            }
            var visibility = (string)element.Attribute(Device.AndroidNs + "visibility");
            if (visibility != null)
            {
                view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            }
            view.Width = Dp((string)element.Attribute(Device.AndroidNs + "layout_width"));
            view.Height = Dp((string)element.Attribute(Device.AndroidNs + "layout_height"));
            // The text is used as written, so a reference such as @string/name is not resolved to
            // its string as Android does.
            var text = (string)element.Attribute(Device.AndroidNs + "text");
            if (text != null && view is TextView)
            {
                ((TextView)view).Text = text;
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Create(child));
            }
            return view;
        }

        private static int Dp(string size)
        {
            int value;
            // Only a whole number of dp is read, and it is not scaled; match_parent, wrap_content
            // and other units give 0, unlike Android, where Width is the measured size in pixels.
            return size != null && size.EndsWith("dp") && int.TryParse(size.Substring(0, size.Length - 2), out value) ? value : 0;
        }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        View ActionView { get; }
    }

    public class Menu : Java.Lang.Object, IMenu
    {
        public readonly List<MenuItem> Items = new List<MenuItem>();

        public IMenuItem FindItem(int id)
        {
            return Items.FirstOrDefault(i => i.ItemId == id);
        }
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId, string title, View actionView)
        {
            ItemId = itemId;
            Title = title;
            ActionView = actionView;
        }

        public int ItemId { get; private set; }
        public string Title { get; private set; }
        public View ActionView { get; private set; }
        public bool IsActionViewExpanded { get; internal set; }
        internal Android.Support.V4.View.MenuItemCompat.IOnActionExpandListener ExpandListener { get; set; }

        public bool ExpandActionView()
        {
            if (!IsActionViewExpanded && (ExpandListener == null || ExpandListener.OnMenuItemActionExpand(this)))
            {
                IsActionViewExpanded = true;
            }
            return IsActionViewExpanded;
        }

        public bool CollapseActionView()
        {
            if (IsActionViewExpanded && (ExpandListener == null || ExpandListener.OnMenuItemActionCollapse(this)))
            {
                IsActionViewExpanded = false;
            }
            return !IsActionViewExpanded;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        internal MenuInflater(Context context)
        {
            _context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var element in Device.ResourceXml("menu", "Menu", menuRes).Elements("item"))
            {
                var id = (string)element.Attribute(Device.AndroidNs + "id");
                var actionClass = (string)element.Attribute(Device.AppNs + "actionViewClass");
                var actionLayout = (string)element.Attribute(Device.AppNs + "actionLayout");
                View actionView = null;
                if (actionClass != null)
                {
                    actionView = (View)Activator.CreateInstance(LayoutInflater.FindType(actionClass), _context);
                }
                else if (actionLayout != null)
                {
                    actionView = LayoutInflater.From(_context).Inflate(Device.ResourceId("Layout", actionLayout.Substring(actionLayout.IndexOf('/') + 1)), null);
                }
                ((Menu)menu).Items.Add(new MenuItem(Device.ResourceId("Id", id.Substring(id.IndexOf('/') + 1)),
                    (string)element.Attribute(Device.AndroidNs + "title"), actionView));
            }
        }
    }
}

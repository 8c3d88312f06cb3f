// Stand-in for the Android support libraries v4 and v7 (AppCompat): fragment activities and
// managers, pager adapters, the view pager, drawer and swipe-to-refresh layouts, notification
// builders, the app compat action bar, toolbar and search view.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment : Android.App.Fragment
    {
        public new FragmentActivity Activity
        {
            get { return (FragmentActivity)base.Activity; }
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        private FragmentManager _supportFragmentManager;

        public FragmentManager SupportFragmentManager
        {
            get { return _supportFragmentManager ?? (_supportFragmentManager = new FragmentManager(this)); }
        }
    }

    public class FragmentManager : Android.App.FragmentManager
    {
        internal FragmentManager(Android.App.Activity activity) : base(activity)
        {
        }
    }

    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        /// <summary>
        /// The manager is ignored in this stub, unlike the support library, which adds and removes
        /// the pages' fragments through it; ViewPager attaches the pages through the activity
        /// instead.
        /// </summary>
        protected FragmentPagerAdapter(FragmentManager fm)
        {
        }

        public abstract Fragment GetItem(int position);

        internal override Android.App.Fragment CreatePage(int position)
        {
            return GetItem(position);
        }
    }

    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm)
        {
        }
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            internal readonly Android.App.Notification Notification = new Android.App.Notification { Lines = new List<string>() };

            public Builder(Context context)
            {
            }

            public Builder SetContentIntent(Android.App.PendingIntent intent)
            {
                Notification.ContentIntent = intent;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                // The icon is dropped in this stub, unlike the support library, where the
                // notification keeps it.
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                Notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetNumber(int number)
            {
                Notification.Number = number;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                Notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                Notification.Text = text;
                return this;
            }

            public Builder SetLargeIcon(Android.Graphics.Bitmap icon)
            {
                Notification.LargeIcon = icon;
                return this;
            }

            public Builder SetSound(Android.Net.Uri sound)
            {
                Notification.Sound = sound;
                return this;
            }

            public Builder SetDefaults(int defaults)
            {
                Notification.Defaults = defaults;
                return this;
            }
        }

        public class InboxStyle : Java.Lang.Object
        {
            private readonly Builder _builder;

            public InboxStyle(Builder builder)
            {
                _builder = builder;
            }

            public InboxStyle SetBigContentTitle(string title)
            {
                _builder.Notification.BigTitle = title;
                return this;
            }

            public InboxStyle AddLine(string cs)
            {
                _builder.Notification.Lines.Add(cs);
                return this;
            }

            public InboxStyle SetSummaryText(string cs)
            {
                _builder.Notification.Summary = cs;
                return this;
            }

            public Android.App.Notification Build()
            {
                return _builder.Notification;
            }
        }
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        internal abstract Android.App.Fragment CreatePage(int position);
    }

    /// <summary>
    /// Shows its current page; the pages beside it are made ready too, after the next layout.
    /// </summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter _adapter;
        private readonly Dictionary<int, Android.Views.View> _pages = new Dictionary<int, Android.Views.View>();

        public ViewPager(Context context) : base(context)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public int CurrentItem { get; private set; }

        public PagerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                _adapter = value;
                _pages.Clear();
                CurrentItem = 0;
                RequestLayout();
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            if (item != CurrentItem)
            {
                CurrentItem = item;
                PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            }
            RequestLayout();
        }

        protected override void OnLayout()
        {
            for (int position = Math.Max(0, CurrentItem - 1); position <= Math.Min(_adapter.Count - 1, CurrentItem + 1); position++)
            {
                if (!_pages.ContainsKey(position))
                {
                    _pages[position] = ((Android.App.Activity)Context).AttachFragment(_adapter.CreatePage(position), this);
                }
            }
            // Only the current page stays a child view, and the pages beside it are created but
            // detached, unlike the support ViewPager, which keeps its off-screen pages attached.
            RemoveAllViews();
            if (_pages.ContainsKey(CurrentItem))
            {
                AddView(_pages[CurrentItem]);
            }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; private set; }
        }
    }

    public static class MenuItemCompat
    {
        public interface IOnActionExpandListener
        {
            bool OnMenuItemActionExpand(IMenuItem item);
            bool OnMenuItemActionCollapse(IMenuItem item);
        }

        public static IMenuItem SetOnActionExpandListener(IMenuItem item, IOnActionExpandListener listener)
        {
            ((MenuItem)item).ExpandListener = listener;
            return item;
        }

        public static Android.Views.View GetActionView(IMenuItem item)
        {
            return item.ActionView;
        }
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context)
        {
        }

        public bool IsOpen { get; internal set; }

        /// <summary>
        /// The listener is dropped, so nothing is told when the drawer opens or closes, unlike
        /// Android, which reports each slide, open and close to it.
        /// </summary>
        public void SetDrawerListener(IDrawerListener listener)
        {
        }

        public interface IDrawerListener
        {
        }
    }

    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        public void PerformRefresh()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }

        public Java.Lang.ICharSequence TitleFormatted
        {
            set { Title = value.ToString(); }
        }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
        }

        public void SetIcon(int resId)
        {
        }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        private ActionBar _supportActionBar;

        public ActionBar SupportActionBar
        {
            get { return _supportActionBar ?? (_supportActionBar = new ActionBar { Title = base.ScreenTitle }); }
        }

        public override string ScreenTitle
        {
            get { return SupportActionBar.Title; }
        }

        /// <summary>
        /// The toolbar is ignored in this stub, unlike AppCompat, which makes it the activity's
        /// action bar.
        /// </summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
        }
    }

    /// <summary>
    /// The home button opens and closes the drawer.
    /// </summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        private readonly Android.Support.V4.Widget.DrawerLayout _drawerLayout;

        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _drawerLayout = drawerLayout;
        }

        /// <summary>
        /// Does nothing here, unlike the support library, which updates the drawer indicator to
        /// match the drawer's state.
        /// </summary>
        public void SyncState()
        {
        }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != Android.Resource.Id.Home)
            {
                return false;
            }
            // Only the flag flips; no slide happens and no drawer listener is called, unlike the
            // support library.
            _drawerLayout.IsOpen = !_drawerLayout.IsOpen;
            return true;
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }
    }

    public class SearchView : ViewGroup
    {
        public SearchView(Context context) : base(context)
        {
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public string Query { get; private set; }

        public void SetQuery(string query, bool submit)
        {
            Query = query;
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(query));
            if (submit)
            {
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(query));
            }
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(string newText)
            {
                NewText = newText;
            }

            public string NewText { get; private set; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(string query)
            {
                Query = query;
            }

            public string Query { get; private set; }
            public bool Handled { get; set; }
        }
    }
}

// Stand-in for Android.Widget: text, image and list views, layouts, adapters, toasts and the time
// picker. A list view shows the rows one screen holds through its adapter's GetView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            // The buffer type is ignored and only the plain string form is kept, unlike Android,
            // which keeps the character sequence and uses the type to choose its buffer.
            Text = text.ToString();
        }

        public enum BufferType
        {
            Normal,
            Spannable
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Android.Graphics.Bitmap Bitmap { get; private set; }

        public void SetImageBitmap(Android.Graphics.Bitmap bitmap)
        {
            Bitmap = bitmap;
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context)
        {
        }

        public int Hour { get; set; }
        public int Minute { get; set; }

        public Java.Lang.Integer CurrentHour
        {
            get { return new Java.Lang.Integer(Hour); }
            set { Hour = (int)value; }
        }

        public Java.Lang.Integer CurrentMinute
        {
            get { return new Java.Lang.Integer(Minute); }
            set { Minute = (int)value; }
        }
    }

    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast : Java.Lang.Object
    {
        private string _text;

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // Context and duration are ignored in this stub, and Show only records the text as a
            // device event instead of putting a popup on screen for the given length as Android
            // does.
            return new Toast { _text = text };
        }

        public void Show()
        {
            Device.Event("Toast: " + _text);
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual int ViewTypeCount
        {
            get { return 1; }
        }

        public virtual bool AreAllItemsEnabled()
        {
            return true;
        }

        public virtual int GetItemViewType(int position)
        {
            return 0;
        }

        public virtual bool IsEnabled(int position)
        {
            return true;
        }

        public void RegisterDataSetObserver(DataSetObserver observer)
        {
            _observers.Add(observer);
        }

        public void UnregisterDataSetObserver(DataSetObserver observer)
        {
            _observers.Remove(observer);
        }

        public void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToList())
            {
                observer.OnChanged();
            }
        }

        public void NotifyDataSetInvalidated()
        {
            foreach (var observer in _observers.ToList())
            {
                observer.OnInvalidated();
            }
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public void PerformItemClick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; private set; }
        }
    }

    /// <summary>
    /// Shows the rows one screen holds, laid out again on the main thread after each change.
    /// </summary>
    public class ListView : AdapterView
    {
        public const int ScreenRows = 10;

        private BaseAdapter _adapter;
        private readonly DataSetObserver _observer;

        public ListView(Context context) : base(context)
        {
            _observer = new Observer(this);
            SelectedItemPosition = -1;
        }

        public int FirstVisiblePosition { get; private set; }
        public int SelectedItemPosition { get; private set; }

        public BaseAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                if (_adapter != null)
                {
                    _adapter.UnregisterDataSetObserver(_observer);
                }
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                FirstVisiblePosition = 0;
                RequestLayout();
            }
        }

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            FirstVisiblePosition = position;
            RequestLayout();
        }

        public void ScrollToEnd()
        {
            FirstVisiblePosition = _adapter == null ? 0 : Math.Max(0, _adapter.Count - ScreenRows);
            RequestLayout();
        }

        protected override void OnLayout()
        {
            RemoveAllViews();
            if (_adapter == null)
            {
                return;
            }
            FirstVisiblePosition = Math.Max(0, Math.Min(FirstVisiblePosition, _adapter.Count - ScreenRows));
            for (int position = FirstVisiblePosition; position < Math.Min(_adapter.Count, FirstVisiblePosition + ScreenRows); position++)
            {
                // Every row is built anew with a null convertView, unlike Android's ListView,
                // which hands recycled row views back to the adapter, and the row count is fixed
                // by ScreenRows rather than by the view's height.
                AddView(_adapter.GetView(position, null, this));
            }
        }

        private class Observer : DataSetObserver
        {
            private readonly ListView _list;

            public Observer(ListView list)
            {
                _list = list;
            }

            public override void OnChanged()
            {
                _list.RequestLayout();
            }

            public override void OnInvalidated()
            {
                _list.RequestLayout();
            }
        }
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebView : Android.Views.View
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Data { get; private set; }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            // Only the markup is kept; the base URL, MIME type, encoding and history URL are
            // ignored and nothing is rendered, unlike Android's WebView.
            Data = data;
        }
    }
}

namespace Android.Database
{
    public class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }

        public virtual void OnInvalidated()
        {
        }
    }
}

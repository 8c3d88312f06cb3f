/*
 * Wraps another BaseAdapter and forwards every item, count, view-type, enabled-state, id and view
 * request to it unchanged. A subclass can override only the members it needs to change and reach
 * the inner adapter through WrappedAdapter.
 */
using System;
using Android.Database;
using Android.Views;
using Android.Widget;

namespace Dalnovo.Droid.EndlessScrolling
{
	public class AdapterWrapper<T> : BaseAdapter<T>
	{
		private readonly BaseAdapter<T> _wrappedAdapter;

		public AdapterWrapper(BaseAdapter<T> wrappedAdapter)
		{
			_wrappedAdapter = wrappedAdapter;
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return _wrappedAdapter.GetItem(position);
		}

		/// <summary>
		/// Exposed to subclasses so their overrides can call through to the inner adapter for
		/// positions they do not handle themselves.
		/// </summary>
		protected BaseAdapter<T> WrappedAdapter
		{
			get { return _wrappedAdapter; }
		}

		public override T this[int index]
		{
			get { return _wrappedAdapter[index]; }
		}

		public override int Count
		{
			get { return _wrappedAdapter.Count; }
		}

		public override int ViewTypeCount
		{
			get { return _wrappedAdapter.ViewTypeCount; }
		}

		public override bool AreAllItemsEnabled()
		{
			return _wrappedAdapter.AreAllItemsEnabled();
		}

		public override int GetItemViewType(int position)
		{
			return _wrappedAdapter.GetItemViewType(position);
		}

		public override bool IsEnabled(int position)
		{
			return _wrappedAdapter.IsEnabled(position);
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			return _wrappedAdapter.GetView(position, convertView, parent);
		}

		public override long GetItemId(int position)
		{
			return _wrappedAdapter.GetItemId(position);
		}
	}
}

/*
 * Turns Android data-set change and invalidation notices into the two delegates given at
 * construction; both are invoked without a null check, so each must be supplied.
 */
using Android.Database;

namespace Dalnovo.Droid.EndlessScrolling
{
	public class NotifyingDataSetObserver : DataSetObserver
	{
		private readonly System.Action _onChanged;
		private readonly System.Action _onInvalidated;

		public NotifyingDataSetObserver(System.Action onChanged, System.Action onInvalidated)
		{
			_onChanged = onChanged;
			_onInvalidated = onInvalidated;
		}

		public override void OnChanged()
		{
			_onChanged();
		}

		public override void OnInvalidated()
		{
			_onInvalidated();
		}
	}
}

using Android.Database;

namespace Dalnovo.Droid.EndlessScrolling
{
	/// <summary>
	/// Both actions are invoked without a null check, so both must be non-null.
	/// </summary>
	public class NotifyingDataSetObserver : DataSetObserver
	{
		private readonly System.Action _onChanged;
		private readonly System.Action _onIvalidated;

		public NotifyingDataSetObserver(System.Action onChanged, System.Action onIvalidated)
		{
			_onChanged = onChanged;
			_onIvalidated = onIvalidated;
		}

		public override void OnChanged()
		{
			_onChanged();
		}

		public override void OnInvalidated()
		{
			_onIvalidated();
		}
	}
}

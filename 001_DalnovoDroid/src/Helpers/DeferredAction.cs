/*
 * Runs an action once, posted to the application's synchronization context, after a delay; each
 * Defer call restarts the countdown, so repeated calls within the delay collapse into one run.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;

namespace Dalnovo.Droid.Helpers
{
	public sealed class DeferredAction : IDisposable
	{
		public static DeferredAction Create(Action action)
		{
			if (action == null) { throw new ArgumentNullException("action"); }

			return new DeferredAction(action);
		}

		private DeferredAction(Action action)
		{
			// The timer is created without a due time, so nothing fires until Defer is first
			// called.
			this.timer = new Timer(delegate
			{
				Application.SynchronizationContext.Post(delegate
				{ 
					action();
				}, null);
			});
		}

		public void Defer(TimeSpan delay)
		{
			timer.Change(delay, TimeSpan.FromMilliseconds(-1));
		}

		public void Dispose()
		{
			if (timer != null)
			{
				timer.Dispose();
				timer = null;
			}
		}

		private Timer timer;
	}
}

/*
 * Prepares push notifications at startup: it first zeroes the stored unread-notification count and
 * cancels the shown notification, then checks the device and manifest for GCM support and
 * registers with the sender ids. Any exception from the GCM steps is swallowed, so Initialize does
 * not fail on devices without GCM.
 */
using Android.Util;
using Gcm.Client;

namespace Dalnovo.Droid.Services
{
	public interface IPushNotificationService
	{
		void Initialize ();
	}



	public class PushNotificationService : IPushNotificationService
	{
		const string TAG = "PushNotificationService";

		readonly Android.Content.Context _context;

		public PushNotificationService (Android.Content.Context context)
		{
			_context = context;
		}

		public void Initialize ()
		{
			Log.Info (TAG, "PushNotificationService.Initialize()");

			// Runs before the try block, so the counter is reset even when GCM setup fails
			// afterwards.
			ResetUnreadNotificationsCount ();

			try
			{
				// Check to ensure everything is set up correctly
				GcmClient.CheckDevice (_context);
				GcmClient.CheckManifest (_context);
				//Register for push notifications
				GcmClient.Register (_context, DalnovoBroadcastReceiver.SENDER_IDS);
			}
			catch (System.Exception)
			{
				//platform hasn't been setup correctly
			}
		}

		void ResetUnreadNotificationsCount ()
		{
			var editSettings = _context.GetSharedPreferences (Constants.Prefs.PreferencesFileName, Android.Content.FileCreationMode.Private).Edit ();
			editSettings.PutInt (Constants.State.NumberUnreadNotifications, 0);
			editSettings.Commit ();

			var manager = Android.App.Application.Context.GetSystemService (Android.Content.Context.NotificationService) as Android.App.NotificationManager;
			manager.Cancel (0);
		}
	}
}

/*
 * Receives this app's GCM push intents (registration results, incoming messages and retries) and
 * accepts them only from senders holding the c2dm SEND permission. Xamarin replaces @PACKAGE_NAME@
 * with the app's package name.
 */
using Android.App;
using Android.Content;
using Gcm.Client;

namespace Dalnovo.Droid
{
    /// <summary>
    /// Receives GCM's registrations and messages and hands them to PushHandlerService.
    /// </summary>
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new string[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new string[] { "@PACKAGE_NAME@" })]
    [IntentFilter(new string[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new string[] { "@PACKAGE_NAME@" })]
    [IntentFilter(new string[] { "com.google.android.gcm.intent.RETRY" }, Categories = new string[] { "@PACKAGE_NAME@" })]
    public class DalnovoBroadcastReceiver : GcmBroadcastReceiverBase<PushHandlerService>
    {
        // Holds the one sender id from Constants.
        public static string[] SENDER_IDS = new string[] { Constants.SenderId };
    }
}

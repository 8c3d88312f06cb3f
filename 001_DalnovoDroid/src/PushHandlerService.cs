/*
 * Receives GCM registrations and push messages. On registration the GCM id is kept in a static
 * property and sent to an Azure Notification Hub, tagged with the categories the user has
 * selected. Before that, earlier hub registrations for the id are removed. Each message is parsed
 * into a NotificationPayload and filtered by the push switch, the night-break window and the
 * payload version. A message that passes becomes an inbox-style notification, and an unread count
 * is kept in shared preferences. Unregistration and errors are only reported to Analytics.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using System.Collections.Generic;
using System;
using System.Linq;
using Gcm.Client;
using WindowsAzure.Messaging;
using Android.Graphics;
using Android.Media;
using Dalnovo.Droid.Services;
using Android.Util;
using System.Diagnostics;
using Microsoft.Azure.Mobile.Analytics;
using Newtonsoft.Json.Linq;
using Unity;


namespace Dalnovo.Droid
{
    [Service] // Must use the service tag
    public partial class PushHandlerService : GcmServiceBase
    {
        /// <summary>
        /// The property is static so the last id is available to every instance for analytics. It
        /// stays null until OnRegistered has run in this process.
        /// </summary>
        public static string RegistrationId { get; private set; }
        private readonly ISettingsService _settings;
        private readonly ICategorySettingsService _categorySettings;

        /// <summary>
        /// Constants.SenderId goes to GcmServiceBase. The settings services are resolved from
        /// App.Container, so the container must be set up before the system creates this service.
        /// </summary>
        public PushHandlerService() :
            base(Constants.SenderId)
        {
            Log.Info("DalnovoBroadcastReceiver-GCM", "PushHandlerService() constructor");
            this._settings = App.Container.Resolve<ISettingsService>();
            this._categorySettings = App.Container.Resolve<ICategorySettingsService>();
        }

        protected override void OnRegistered (Context context, string registrationId)
        {
            Log.Verbose("DalnovoBroadcastReceiver-GCM", "GCM Registered: " + registrationId);
            RegistrationId = registrationId;
            Log.Info("DalnovoBroadcastReceiver-GCM", "PushHandlerService-GCM Registered...");    
            try
            {
                // Any exception from the hub registration is caught here, so the registration
                // callback itself does not fail.
                RegisterWithNotificationHub(context, registrationId);
            }
            catch (System.Exception)
            {
                Debugger.Break();
            }
        }

        protected override void OnMessage(Context context, Intent intent)
        {
            Log.Info("DalnovoBroadcastReceiver-GCM", "GCM Message Received!");

            var payload = NotificationPayload.FromIntent(intent);
            // A suppressed message changes nothing: the unread count is not raised and no
            // notification is built.
            if (!ShouldSurfaceNotification(payload))
            {
                return;
            }

            CreateNotification(payload);
        }

        private bool ShouldSurfaceNotification(NotificationPayload payload)
        {
            var pushActive = _settings.GetSetting(Constants.Prefs.PushActive, true);
            var withinNightbreak = IsInNightBreak();
            // All three conditions must hold. A payload whose notification_version is missing or
            // not an integer parses to 0 and so is never shown.
            var surface = pushActive && !withinNightbreak && payload.Version >= 2;

            // Only suppressed messages are reported, together with the inputs of the decision.
            if (!surface)
                Analytics.TrackEvent("ShouldSurfaceNotification", new Dictionary<string, string>
                {
                    { "PushActive", pushActive.ToString() },
                    { "RegistrationId", RegistrationId },
                    { "WithinNightBreak", withinNightbreak.ToString() },
                    { "PayloadVersion", payload.Version.ToString() }
                });

            return surface;
        }

        private bool IsInNightBreak()
        {
            // When the night-break setting is off, no time counts as night; a missing setting
            // counts as on.
            if (!_settings.GetSetting(Constants.Prefs.NightBreak.Active, true))
            {
                return false;
            }

            // The settings hold times as strings that TimeSpan.Parse must accept, such as 22:00; a
            // value it cannot parse throws out of this method.
            var fromTime = TimeSpan.Parse(_settings.GetSetting(Constants.Prefs.NightBreak.From, "22:00"));
            var toTime = TimeSpan.Parse(_settings.GetSetting(Constants.Prefs.NightBreak.To, "08:00"));
            var now = DateTime.Now.TimeOfDay;
            // A window whose start is later than its end wraps midnight. With the defaults 22:00
            // and 08:00, 23:30 and 07:00 are inside and 12:00 is not. A window such as 13:00 to
            // 15:00 uses the plain between test instead. Both ends are exclusive, so exactly 22:00
            // is outside.
            if (fromTime > toTime)
            {
                return now > fromTime || now < toTime;
            }
            return now > fromTime && now < toTime;
        }

        protected override void OnUnRegistered (Context context, string registrationId)
        {
            Analytics.TrackEvent("PushHandlerUnregistered", new Dictionary<string, string>
            {
                { "RegistrationId", registrationId }
            });
        }

        protected override void OnError(Context context, string errorId)
        {
            Analytics.TrackEvent("PushHandlerError", new Dictionary<string, string>
            {
                { "ErrorId", errorId },
                { "RegistrationId", RegistrationId }
            });
        }

        private void CreateNotification(NotificationPayload payload)
        {
            const int pendingIntentId = 0;

            var preferences = Android.App.Application.Context.GetSharedPreferences(Constants.Prefs.PreferencesFileName, FileCreationMode.Private);
            // The unread count lives in the shared preferences file and rises by one for each
            // notification built, so the first message gives 1.
            var numberUnread = preferences.GetInt(Constants.State.NumberUnreadNotifications, 0) + 1;
            var editor = preferences.Edit();
            editor.PutInt(Constants.State.NumberUnreadNotifications, numberUnread);
            editor.Commit();

            var notificationManager = GetSystemService(NotificationService) as NotificationManager;
            // Tapping the notification opens MainActivity through a task stack built from this
            // intent; OneShot lets the pending intent be used only once.
            var resultIntent = new Intent(this, typeof(MainActivity));
            
            var stackBuilder = Android.App.TaskStackBuilder.Create(this);
            stackBuilder.AddNextIntent(resultIntent);

            var resultPendingIntent = stackBuilder.GetPendingIntent(pendingIntentId, PendingIntentFlags.OneShot);

            string title;
            string text;
            // The title reflects the count: 1 gives "1 neuer Deal" and 3 gives "3 neue Deals". In
            // every branch the text is the newest post title.
            if (numberUnread == 0)
            {
                title = "Dalnovo.de";
                text = payload.PostTitle;
            }
            else if (numberUnread == 1)
            {
                title = "Dalnovo.de | 1 neuer Deal";
                text = payload.PostTitle;
            }
            else
            {
                title = string.Format("Dalnovo.de | {0} neue Deals", numberUnread);
                text = payload.PostTitle;
            }

            var builder = new NotificationCompat.Builder(this)
                .SetContentIntent(resultPendingIntent)
                .SetSmallIcon(Resource.Drawable.logo_dalnovo)
                .SetAutoCancel(true)
                .SetNumber(numberUnread)
                .SetContentTitle(title)
                .SetContentText(text);

            // The article image is fetched before the notification is built; when there is no
            // image, the notification has no large icon.
            SetLargeNotificationIcon(builder, payload.ImageUri);

            var notificationVibrationActive = preferences.GetBoolean(Constants.Prefs.Vibration.Active, true);
            var notificationSoundActive = preferences.GetBoolean(Constants.Prefs.Sound.Active, true);
            // Sound and vibration default to on when their preferences are missing. An empty
            // ringtone setting means the system's default notification sound.
            if (notificationSoundActive)
            {
                var notificationRingtone = preferences.GetString(Constants.Prefs.Sound.Ringtone, null);
                if (string.IsNullOrEmpty(notificationRingtone)) 
                {
                    var uri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                    builder.SetSound(uri);
                }
                else
                {
                    builder.SetSound(Android.Net.Uri.Parse(notificationRingtone));
                }
            }
            if (notificationVibrationActive)
            {
                builder.SetDefaults((int)NotificationDefaults.Vibrate); 
            }

            // The inbox lines show the newest title and then up to four earlier titles from
            // prev_posts. Each earlier line appears only when both the unread count and the array
            // are long enough. For example, 3 unread with 5 earlier posts shows the newest title
            // and two earlier ones.
            var messageStyle = new NotificationCompat.InboxStyle(builder);
            messageStyle.SetBigContentTitle(title);
            if (numberUnread > 0)
            {
                messageStyle.AddLine(payload.PostTitle);
            }
            if (numberUnread > 1 && payload.PreviousPosts.Count() > 0)
            {
                messageStyle.AddLine(payload.PreviousPosts[0]);
            }
            if (numberUnread > 2 && payload.PreviousPosts.Count() > 1)
            {
                messageStyle.AddLine(payload.PreviousPosts[1]);                
            }
            if (numberUnread > 3 && payload.PreviousPosts.Count() > 2)
            {
                messageStyle.AddLine(payload.PreviousPosts[2]);       
            }
            if (numberUnread > 4 && payload.PreviousPosts.Count() > 3)
            {
                messageStyle.AddLine(payload.PreviousPosts[3]);
            }
            // Beyond five unread, the rest are summed up: 6 gives "+1 weiterer verpasster Deal."
            // and 8 gives "+3 weitere verpasste Deals.".
            if (numberUnread > 5)
            {
                var missingPostsIndicator = "+1 weiterer verpasster Deal.";
                var count = numberUnread - 5;
                if (count > 1)
                {
                    missingPostsIndicator = string.Format("+{0} weitere verpasste Deals.", count);
                }
                messageStyle.SetSummaryText(missingPostsIndicator).Build();
            }

            var notification = messageStyle.Build();
            // The fixed id 0 makes each new notification replace the previous one instead of
            // adding another.
            notificationManager.Notify(0, notification);
        }

        private void SetLargeNotificationIcon(NotificationCompat.Builder builder, string articleImage)
        {
            // The image is downloaded synchronously from the URL. Any exception while downloading
            // or decoding is swallowed, and the notification goes out without the icon.
            if (!string.IsNullOrEmpty(articleImage)) {
                try {
                    using var stream = new Java.Net.URL(articleImage).OpenStream();
                    var bitmap = BitmapFactory.DecodeStream(stream);
                    builder.SetLargeIcon(bitmap);
                } catch (Exception) {}
            }
        }

        private void RegisterWithNotificationHub(Context context, string registrationId)
        {
            var hub = new NotificationHub("YOUR_NOTIFICATION_HUB_NAME", "Endpoint=sb://YOUR_NAMESPACE.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_SHARED_ACCESS_KEY", context);

            try
            {
                // Every hub registration for this GCM id is removed first, so tags from an earlier
                // selection don't linger. A failure here is only logged, and registration goes on.
                hub.UnregisterAll(registrationId);
            }
            catch (Exception ex)
            {
                Log.Error("DalnovoBroadcastReceiver-GCM", ex.Message);
            }

            var preferences = Android.App.Application.Context.GetSharedPreferences(Constants.Prefs.PreferencesFileName, FileCreationMode.Private);
            var isPushActive = preferences.GetBoolean(Constants.Prefs.PushActive, true);

            // With push switched off, the unregistration above is all that happens; an Analytics
            // event records the case.
            if (!isPushActive)
            {
                Analytics.TrackEvent("PushHandlerRegistration", new Dictionary<string, string>
                {
                    { "PushActive", "false" },
                    { "RegistrationId", RegistrationId }
                });
                return;
            }

            // Each selected category's tag becomes a hub tag, so the device receives pushes sent
            // to those tags.
            var tags = GetSelectedCategoryTags().ToArray();
            try
            {
                hub.Register(registrationId, tags);
            }
            catch (Exception ex) {
                Log.Error("DalnovoBroadcastReceiver-GCM", ex.Message);
            }
        }

        private IEnumerable<string> GetSelectedCategoryTags()
        {
            return _categorySettings.GetAllCategorySettings().Where(s => s.IsSet).Select(c => c.Tag);
        }

        private partial class NotificationPayload
        {
            public string PostTitle { get; private set; }
            public int PostId { get; private set; }
            public string ImageUri { get; private set; }
            public string Category { get; private set; }
            public int Version { get; private set; }
            public string[] PreviousPosts { get; private set; }

            private NotificationPayload()
            {
            }

            public static NotificationPayload FromIntent(Intent intent)
            {
                // Every field arrives as a string extra. A post_id or notification_version that is
                // missing or not an integer becomes 0 through TryParse.
                var title = intent.Extras.GetString("post_title");
                var postId = intent.Extras.GetString("post_id");
                var imageUri = intent.Extras.GetString("thumb");
                var category = intent.Extras.GetString("category");
                var notificationVersion = intent.Extras.GetString("notification_version");
                var prevPostsJson = intent.Extras.GetString("prev_posts");

                int id;
                int.TryParse(postId, out id);

                int version;
                int.TryParse(notificationVersion, out version);

                return new NotificationPayload {
                    PostTitle = title,
                    PostId = id,
                    ImageUri = GetImageUri(imageUri),
                    Category = category,
                    Version = version,
                    PreviousPosts = GetPreviousPosts(prevPostsJson)
                };
            }

            /// <summary>
            /// An empty value gives an empty string, and a value starting with "http" is taken as
            /// the URL itself. Anything else is parsed as XML whose root must be an img element,
            /// and that element's src attribute is returned. A value that isn't well-formed XML, or
            /// whose root is another element, lands in the catch and also gives an empty string.
            /// </summary>
            private static string GetImageUri(string imageUri)
            {
                try
                {
                    if (string.IsNullOrEmpty(imageUri))
                    {
                        return string.Empty;
                    }
                    if (imageUri.StartsWith("http"))
                    {
                        return imageUri;
                    }
                    var document = System.Xml.Linq.XDocument.Parse(imageUri);
                    var element = document.Element("img");
                    var srcAttribute = element.Attribute("src");
                    return srcAttribute != null ? srcAttribute.Value : string.Empty;
                }
                catch
                {
                    return string.Empty;
                }
            }

            /// <summary>
            /// The titles of older posts, sent as a JSON array; a missing or unreadable one gives
            /// none.
            /// </summary>
            private static string[] GetPreviousPosts(string prevPostsJson)
            {
                try
                {
                    // Each array element is read as a string, so the result keeps the order in
                    // which the posts were sent.
                    return JArray.Parse(prevPostsJson).Select(post => post.Value<string>()).ToArray();
                }
                catch
                {
                    return new string[0];
                }
            }
        }
    }
}

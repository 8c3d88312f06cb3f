/*
 * Holds fixed app-wide values: the site base used to build article links, and the endpoint, key
 * and hub settings for the mobile backend and push notifications. It also holds the string keys
 * under which preferences and state are stored, with nested classes grouping those keys by
 * feature.
 */
namespace Dalnovo.Droid
{
	internal static class Constants
	{
        /// <summary>
        /// Has no trailing slash, because callers append /?p= followed by an id.
        /// </summary>
        public static string SiteBaseUrl { 
            get { return "http://www.shop.example"; } 
        }

        public const string CATEGORY_PREFIX = "cat_";

        public static string AzureMobileServiceUrl = "https://mobileservice.example/";
        public static string AzureMobileServiceKey = "YOUR_AZURE_MOBILE_SERVICE_KEY";

        public const string SenderId = "YOUR_GCM_SENDER_ID";
        public const string ListenConnectionString = "Endpoint=sb://notifications.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_SHARED_ACCESS_KEY";
        public const string NotificationHubName = "app-notification-hub";

        public const string MobileCenterSecret = "YOUR_MOBILE_CENTER_SECRET";
        

        /// <summary>
        /// These values are key names, not the settings themselves.
        /// </summary>
        public static class Prefs
        {
            public static string PreferencesFileName = "DALNOVO_PREFERENCES";
            public static string PushActive = "PushIsToastNotifications";
            public static class Vibration
            {
                public static string Active = "PushIsVibration";
            }
            public static class Sound
            {
                public static string Active = "PushIsSound";
                public static string Ringtone = "PushNotificationSound";
            }
            public static class NightBreak
            {
                public const string Active = "PushIsNightBreakActive";
                public const string From = "PushNightBreakFromV13";
                public const string To = "PushNightBreakToV13";
            }
        }
        public static class State
        {
            public const string NumberUnreadNotifications = "NumberUnreadNotifications";
        }
	}
}

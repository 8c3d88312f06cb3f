/*
 * Checks the settings screen, the tags registered with the notification hub, and how push messages
 * turn into one notification. Push fills a JSON message template and sends it to the host as a
 * command. Tests preset preferences before StartApp, then read the stored file or the returned
 * screen text. That shows which messages surface, how they stack, and when they are dropped by
 * version, by the push switch or by the night-break window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsAzure.Messaging;
using Xunit;

namespace Dalnovo.Tests
{
    public class SettingsAndPushTests : AppTest
    {
        /// <summary>
        /// The JSON braces rule out string.Format, so Push fills {0} and {1} with plain Replace.
        /// prev_posts is itself a JSON-encoded array string.
        /// </summary>
        private const string Message = "push {\"post_title\":\"Deal {0}\",\"post_id\":\"1\",\"notification_version\":\"{1}\",\"prev_posts\":\"[\\\"B\\\",\\\"C\\\",\\\"D\\\",\\\"E\\\"]\"}";

        private string Push(int number, int version = 2)
        {
            return Host.Run(Message.Replace("{0}", number.ToString()).Replace("{1}", version.ToString()));
        }

        private static string Time(TimeSpan time)
        {
            // Wraps total minutes into 0 to 1439, so one minute before 00:00 gives 23:59. The
            // result is formatted without padding, like 7:5, the form seen in the stored file.
            time = TimeSpan.FromMinutes(((int)time.TotalMinutes % 1440 + 1440) % 1440);
            return string.Format("{0}:{1}", time.Hours, time.Minutes);
        }

        [Fact]
        public void SettingsListCategoriesAndStoreChoices()
        {
            StartApp();
            var screen = Host.Run("tap left_drawer 0");
            Assert.Contains("== SettingsActivity: Einstellungen", screen);
            Assert.Contains("PushIsToastNotifications: [x] Benachrichtigungen", screen);
            Assert.Contains("PushNotificationSound: Benachrichtigungston: content://settings/system/notification_sound", screen);
            Assert.Contains("PushNightBreakFromV13: Nachtruhe von: 22:00 Uhr", screen);
            Assert.Contains("PushNightBreakToV13: Nachtruhe bis: 08:00 Uhr", screen);
            Assert.Contains("  cat_5: [x] Haus & Garten", screen);

            Assert.Contains("  cat_5: [ ] Haus & Garten", Host.Run("pref cat_5"));
            Assert.Equal(false, ReadPreferences()["cat_5"]);
            Assert.Contains("Nachtruhe von: 07:05 Uhr", Host.Run("pref PushNightBreakFromV13 7:5"));
            // The screen pads the time as 07:05, but the file keeps the raw 7:5.
            Assert.Equal("7:5", ReadPreferences()["PushNightBreakFromV13"]);
        }

        [Fact]
        public void HubRegistrationTagsAreTheTickedCategories()
        {
            Assert.Contains(": cat_3, cat_5, cat_7, cat_9", StartApp());
            Host.Run("tap left_drawer 0");
            Host.Run("pref cat_7");
            Assert.Contains(": cat_3, cat_5, cat_9", StartApp());
            Assert.Equal(new[] { "cat_3", "cat_5", "cat_9" }, NotificationHub.Registrations.Last().Value);
        }

        [Fact]
        public void MessagesStackIntoOneNotification()
        {
            // A stored unread count of 4 is preset, yet the first push expects Anzahl 1.
            WritePreferences(new Dictionary<string, object> { { "PushIsNightBreakActive", false }, { "NumberUnreadNotifications", 4 } });
            StartApp();
            var screen = Push(1);
            Assert.Contains("-- Benachrichtigung: Dalnovo.de | 1 neuer Deal | Deal 1 | Anzahl 1 | Zeilen: Deal 1 | Ton: content://settings/system/notification_sound | Vibration: an", screen);
            Assert.Contains("Zeilen: Deal 2 / B |", Push(2));
            Push(3);
            Push(4);
            // By the fifth message the notification holds five lines: the newest title followed by
            // the four prev_posts entries.
            Assert.Contains("Dalnovo.de | 5 neue Deals | Deal 5 | Anzahl 5 | Zeilen: Deal 5 / B / C / D / E | Ton", Push(5));
            // Past five messages, extra ones are counted in a summary line instead, so 6 gives +1
            // and 7 gives +2.
            Assert.Contains("| +1 weiterer verpasster Deal. |", Push(6));
            Assert.Contains("| +2 weitere verpasste Deals. |", Push(7));

            Assert.Contains("== (keine Activity)", Host.Run("back"));
            Assert.Contains("== MainActivity", Host.Run("notification"));
            // After the notification was opened and the app restarted, the count begins again at
            // 1.
            Assert.Contains("1 neuer Deal", (StartApp() + Push(8)));
        }

        [Fact]
        public void MessagesAreDroppedBelowVersionTwoAndWithPushOff()
        {
            WritePreferences(new Dictionary<string, object> { { "PushIsNightBreakActive", false } });
            StartApp();
            var screen = Push(1, 1);
            Assert.DoesNotContain("-- Benachrichtigung", screen);
            // The analytics line still reports push as active, so the version-1 message is dropped
            // for its version alone.
            Assert.Contains("-- Analytics: ShouldSurfaceNotification PushActive=True", screen);

            Host.Run("tap left_drawer 0");
            Host.Run("pref PushIsToastNotifications");
            Assert.DoesNotContain("-- Benachrichtigung", Push(2));
        }

        [Theory]
        [InlineData(-1, -2, false)]
        [InlineData(-1, 1, false)]
        [InlineData(1, -1, true)]
        [InlineData(1, 2, true)]
        public void MessagesAreDroppedInsideTheNightBreak(int fromMinutes, int toMinutes, bool shown)
        {
            // Each case shifts the window edges by minutes around now. With -1 to -2 and -1 to 1
            // the window contains now, so the message is dropped. With 1 to -1 and 1 to 2 now lies
            // outside, so it shows.
            var now = DateTime.Now.TimeOfDay;
            WritePreferences(new Dictionary<string, object>
            {
                { "PushNightBreakFromV13", Time(now + TimeSpan.FromMinutes(fromMinutes)) },
                { "PushNightBreakToV13", Time(now + TimeSpan.FromMinutes(toMinutes)) }
            });
            StartApp();
            Assert.Equal(shown, Push(1).Contains("-- Benachrichtigung"));
        }
    }
}

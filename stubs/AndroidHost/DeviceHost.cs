// The device host: the phone's part. It starts the app from its manifest and attributes, runs
// commands on it the way a user would, and prints the screen once the main thread is idle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Gcm.Client;
using Newtonsoft.Json.Linq;

namespace AndroidHost
{
    public class DeviceHost : IDisposable
    {
        /// <summary>
        /// Longer than the app's 600 ms search delay.
        /// </summary>
        private const int QuietMilliseconds = 700;

        private readonly string _dataDirectory;
        private readonly IWebProxy _systemProxy = HttpClient.DefaultProxy;

        /// <summary>
        /// The proxy, where given, is the device's network for the app's requests.
        /// </summary>
        public DeviceHost(string dataDirectory, string proxy = null)
        {
            _dataDirectory = dataDirectory;
            if (proxy != null)
            {
                HttpClient.DefaultProxy = new WebProxy(proxy);
                WebRequest.DefaultWebProxy = HttpClient.DefaultProxy;
            }
        }

        public static void Main(string[] args)
        {
            int data = Array.IndexOf(args, "--data");
            string dataDirectory = data >= 0 ? args[data + 1] : Path.Combine(AppContext.BaseDirectory, "device-data");
            // The app's console lines go where a phone's log goes.
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            using (var host = new DeviceHost(dataDirectory))
            {
                screen.WriteLine(host.Start());
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (line.Trim().Length > 0)
                    {
                        screen.WriteLine(host.Run(line.Trim()));
                    }
                }
            }
        }

        public string Start()
        {
            var appAssembly = Assembly.Load("Dalnovo.Droid");
            Device.Boot(appAssembly, _dataDirectory);
            var appType = appAssembly.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var launcher = appAssembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Device.Run(() =>
            {
                Device.App = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                Device.App.OnCreate();
                Device.App.StartActivity(new Intent(Device.App, launcher));
            });
            Device.WaitIdle(QuietMilliseconds);
            return Screen();
        }

        public void Dispose()
        {
            Device.Shutdown();
            HttpClient.DefaultProxy = _systemProxy;
            WebRequest.DefaultWebProxy = _systemProxy;
        }

        /// <summary>
        /// show | tap ID [ROW] | menu ID|home | search TEXT | search-close | refresh ID | scroll ID |
        /// swipe ID PAGE | pref KEY [VALUE] | push JSON | notification | back
        /// </summary>
        public string Run(string command)
        {
            var words = command.Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1] : null;
            try
            {
                switch (words[0])
                {
                    case "show":
                        break;
                    case "push":
                        var data = JObject.Parse(argument).Properties().ToDictionary(p => p.Name, p => p.Value.ToString());
                        Task.Run(() => GcmClient.Deliver(data)).Wait();
                        break;
                    case "scroll":
                        var list = Find<ListView>(argument);
                        int count;
                        do
                        {
                            count = list.Adapter.Count;
                            Device.Run(list.ScrollToEnd);
                            Device.WaitIdle(QuietMilliseconds);
                        }
                        while (list.Adapter.Count > count);
                        break;
                    default:
                        Device.Run(() => Perform(words[0], argument));
                        break;
                }
            }
            catch (Exception e)
            {
                Device.Event("Fehler: " + (e.InnerException ?? e).Message);
            }
            Device.WaitIdle(QuietMilliseconds);
            return Screen();
        }

        private void Perform(string verb, string argument)
        {
            var activity = Device.TopActivity;
            var words = argument == null ? new string[0] : argument.Split(' ');
            switch (verb)
            {
                case "tap":
                    var view = Find<Android.Views.View>(words[0]);
                    if (view is AdapterView)
                    {
                        ((AdapterView)view).PerformItemClick(int.Parse(words[1]));
                    }
                    else
                    {
                        view.PerformClick();
                    }
                    break;
                case "menu":
                    var item = argument == "home"
                        ? new Android.Views.MenuItem(Android.Resource.Id.Home, "home", null)
                        : (Android.Views.MenuItem)activity.Menu.FindItem(Device.ResourceId("Id", argument));
                    if (item.ActionView != null && item.ActionView.HasClickListener)
                    {
                        item.ActionView.PerformClick();
                    }
                    else
                    {
                        activity.OnOptionsItemSelected(item);
                    }
                    break;
                case "search":
                    var searchItem = SearchItem(activity);
                    searchItem.ExpandActionView();
                    ((SearchView)searchItem.ActionView).SetQuery(argument, false);
                    break;
                case "search-close":
                    SearchItem(activity).CollapseActionView();
                    break;
                case "refresh":
                    Find<SwipeRefreshLayout>(argument).PerformRefresh();
                    break;
                case "swipe":
                    Find<ViewPager>(words[0]).SetCurrentItem(int.Parse(words[1]), true);
                    break;
                case "pref":
                    var fragment = activity.Fragments.OfType<PreferenceFragment>().First();
                    fragment.FindPreference(words[0]).Change(words.Length > 1 ? words[1] : null);
                    break;
                case "notification":
                    var notification = Device.Notifications.Last().Value;
                    if (notification.AutoCancel)
                    {
                        Device.Notifications.RemoveAt(Device.Notifications.Count - 1);
                    }
                    notification.ContentIntent.Send();
                    break;
                case "back":
                    // This command closes the top activity by calling Finish directly. On a
                    // device, the back key goes through the activity's OnBackPressed, which the
                    // app can override, so any override is skipped here.
                    activity.Finish();
                    break;
                default:
                    throw new ArgumentException("Unbekannter Befehl: " + verb);
            }
        }

        private static Android.Views.MenuItem SearchItem(Activity activity)
        {
            return ((Android.Views.Menu)activity.Menu).Items.First(i => i.ActionView is SearchView);
        }

        private static T Find<T>(string idName) where T : Android.Views.View
        {
            var view = Device.TopActivity.FindViewById<T>(Device.ResourceId("Id", idName));
            if (view == null)
            {
                throw new ArgumentException("Keine Ansicht " + idName);
            }
            return view;
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            var activity = Device.TopActivity;
            if (activity == null)
            {
                screen.AppendLine("== (keine Activity)");
            }
            else
            {
                screen.AppendLine("== " + activity.GetType().Name + ": " + activity.ScreenTitle);
                Print(activity.ContentView, screen);
                foreach (var item in activity.Menu == null ? new List<Android.Views.MenuItem>() : ((Android.Views.Menu)activity.Menu).Items)
                {
                    var texts = new List<string>();
                    if (item.ActionView != null)
                    {
                        Texts(item.ActionView, texts);
                    }
                    if (texts.Count > 0)
                    {
                        screen.AppendLine(Device.ResourceName("Id", item.ItemId) + ": " + string.Join(" | ", texts));
                    }
                }
            }
            foreach (var happened in Device.TakeEvents())
            {
                screen.AppendLine("-- " + happened);
            }
            return screen.ToString().TrimEnd();
        }

        private static void Print(Android.Views.View view, StringBuilder screen)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            string name = view.Id == 0 ? "-" : Device.ResourceName("Id", view.Id);
            if (view is ListView)
            {
                var list = (ListView)view;
                screen.AppendLine(name + ":");
                for (int row = 0; row < list.Children.Count; row++)
                {
                    int position = list.FirstVisiblePosition + row;
                    var texts = new List<string>();
                    Texts(list.Children[row], texts);
                    screen.AppendLine(string.Format("  {0}[{1}] {2}", position == list.SelectedItemPosition ? ">" : "", position, string.Join(" | ", texts)));
                }
            }
            else if (view is ViewPager)
            {
                var pager = (ViewPager)view;
                screen.AppendLine(string.Format("{0}: Seite {1} von {2}", name, pager.CurrentItem, pager.Adapter == null ? 0 : pager.Adapter.Count));
                foreach (var child in pager.Children)
                {
                    Print(child, screen);
                }
            }
            else if (view is PreferenceListView)
            {
                PrintPreferences(((PreferenceListView)view).Screen, "", screen);
            }
            else if (view is ViewGroup)
            {
                foreach (var child in ((ViewGroup)view).Children)
                {
                    Print(child, screen);
                }
            }
            else
            {
                var texts = new List<string>();
                Texts(view, texts);
                if (texts.Count > 0)
                {
                    screen.AppendLine(name + ": " + texts[0]);
                }
            }
        }

        private static void Texts(Android.Views.View view, List<string> texts)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            if (view is TextView && !string.IsNullOrEmpty(((TextView)view).Text))
            {
                texts.Add(((TextView)view).Text.Replace("\n", " "));
            }
            else if (view is WebView && ((WebView)view).Data != null)
            {
                texts.Add(Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(((WebView)view).Data, "<style.*?</style>|<[^>]*>", " ")), "\\s+", " ").Trim());
            }
            else if (view is ImageView && ((ImageView)view).Bitmap != null)
            {
                texts.Add(string.Format("Bild {0}x{1}", ((ImageView)view).Bitmap.Width, ((ImageView)view).Bitmap.Height));
            }
            else if (view is ViewGroup)
            {
                foreach (var child in ((ViewGroup)view).Children)
                {
                    Texts(child, texts);
                }
            }
        }

        private static void PrintPreferences(PreferenceGroup group, string indent, StringBuilder screen)
        {
            foreach (var preference in group.Preferences)
            {
                screen.AppendLine(indent + preference.Key + ": " + preference.Describe());
                if (preference is PreferenceGroup)
                {
                    PrintPreferences((PreferenceGroup)preference, indent + "  ", screen);
                }
            }
        }
    }
}

// Stand-in for the GCM client, Azure Notification Hubs and Mobile Center, services that can't be
// had here. GCM hands a registration id back once the main thread is idle and delivers pushed
// messages on a worker thread; the hub keeps each registration with its tags; Mobile Center and
// its analytics print what they are given.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Gcm.Client
{
    public class GcmBroadcastReceiverBase<TService> : BroadcastReceiver where TService : GcmServiceBase, new()
    {
    }

    public abstract class GcmServiceBase : Android.App.Service
    {
        protected GcmServiceBase(params string[] senderIds)
        {
        }

        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnMessage(Context context, Intent intent);
        protected abstract void OnUnRegistered(Context context, string registrationId);
        protected abstract void OnError(Context context, string errorId);

        internal void Registered(string registrationId)
        {
            OnRegistered(Device.App, registrationId);
        }

        internal void Message(Intent intent)
        {
            OnMessage(Device.App, intent);
        }
    }

    public static class GcmClient
    {
        private static Type _serviceType;

        public static void CheckDevice(Context context)
        {
        }

        /// <summary>
        /// The manifest must ask for the permissions that GCM needs.
        /// </summary>
        public static void CheckManifest(Context context)
        {
            var permissions = Device.Manifest.Root.Elements("uses-permission").Select(p => (string)p.Attribute(Device.AndroidNs + "name")).ToList();
            foreach (var needed in new[] { "com.google.android.c2dm.permission.RECEIVE", context.PackageName + ".permission.C2D_MESSAGE" })
            {
                if (!permissions.Contains(needed))
                {
                    throw new InvalidOperationException("Expecting permission: " + needed);
                }
            }
        }

        public static void Register(Context context, params string[] senderIds)
        {
            var receiver = Device.AppAssembly.GetTypes().First(t => t.BaseType != null && t.BaseType.IsGenericType
                && t.BaseType.GetGenericTypeDefinition() == typeof(GcmBroadcastReceiverBase<>));
            _serviceType = receiver.BaseType.GetGenericArguments()[0];
            // The registration id is made from the package name alone, unlike GCM, where Google's
            // servers issue it.
            string registrationId = "gcm-" + Device.PackageName;
            Device.WhenIdle.Enqueue(() => NewService().Registered(registrationId));
        }

        /// <summary>
        /// A message pushed from the server, with its data as the intent's extras.
        /// </summary>
        public static void Deliver(IDictionary<string, string> data)
        {
            var intent = new Intent("com.google.android.c2dm.intent.RECEIVE");
            foreach (var item in data)
            {
                intent.PutExtra(item.Key, item.Value);
            }
            NewService().Message(intent);
        }

        private static GcmServiceBase NewService()
        {
            return (GcmServiceBase)Activator.CreateInstance(_serviceType);
        }
    }
}

namespace WindowsAzure.Messaging
{
    public class NotificationHub : Java.Lang.Object
    {
        public static readonly List<KeyValuePair<string, string[]>> Registrations = new List<KeyValuePair<string, string[]>>();

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
        }

        public void Register(string pnsHandle, params string[] tags)
        {
            // Registrations live only in this in-memory list, and no hub is contacted; the
            // constructor ignores its path and connection string.
            lock (Registrations)
            {
                Registrations.Add(new KeyValuePair<string, string[]>(pnsHandle, tags));
            }
            Device.Event("Hub-Registrierung " + pnsHandle + ": " + string.Join(", ", tags));
        }

        public void UnregisterAll(string pnsHandle)
        {
            lock (Registrations)
            {
                Registrations.RemoveAll(r => r.Key == pnsHandle);
            }
        }
    }
}

namespace Microsoft.Azure.Mobile
{
    public static class MobileCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            // Only the service names are logged and nothing is started, unlike Mobile Center,
            // which begins its services here.
            Device.Event("MobileCenter.Start: " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.Azure.Mobile.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Device.Event("Analytics: " + name + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))));
        }
    }
}

namespace Microsoft.Azure.Mobile.Crashes
{
    public static class Crashes
    {
    }
}

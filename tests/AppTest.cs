/*
 * Gives each test instance its own temporary data directory and loopback port. It starts the site
 * server only when needed and the device host against it. Tests preset or check stored settings
 * through the app's preferences file, read and written as JSON. Dispose stops both and deletes the
 * directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AndroidHost;
using Newtonsoft.Json;
using Site;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalnovo.Tests
{
    /// <summary>
    /// Runs the app on the device host, its network going to the site stand-in.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly string DataDirectory = Path.Combine(Path.GetTempPath(), "dalnovo-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The port is fixed at construction, so a host started before the site (withSite false)
        /// already points where the site later listens.
        /// </summary>
        protected readonly int SitePort = TestSite.FreePort();
        protected SiteServer Site;
        protected DeviceHost Host;

        protected void StartSite()
        {
            Site = new SiteServer(SitePort);
            Site.Start();
        }

        protected string StartApp(bool withSite = true)
        {
            if (withSite && Site == null)
            {
                StartSite();
            }
            // A restart reuses DataDirectory, so preferences stored by the previous host carry
            // over.
            Host?.Dispose();
            Host = new DeviceHost(DataDirectory, "http://127.0.0.1:" + SitePort);
            return Host.Start();
        }

        protected string PreferencesPath
        {
            get { return Path.Combine(DataDirectory, "shared_prefs", "DALNOVO_PREFERENCES.json"); }
        }

        protected Dictionary<string, object> ReadPreferences()
        {
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(PreferencesPath));
        }

        protected void WritePreferences(Dictionary<string, object> preferences)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PreferencesPath));
            File.WriteAllText(PreferencesPath, JsonConvert.SerializeObject(preferences));
        }

        public void Dispose()
        {
            Host?.Dispose();
            Site?.Stop();
            Directory.Delete(DataDirectory, true);
        }
    }
}

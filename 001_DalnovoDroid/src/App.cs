/*
 * Builds the app-wide Unity container when the process starts. It reads the package version, opens
 * private shared preferences, and registers both alongside the WordPress, article, push, category
 * and settings services. It then queues startup steps in an initialization service, which is
 * itself registered for later use.
 */
using Android.App;
using Android.Content;
using Dalnovo.Droid.Services;
using PririTor;
using Unity;

namespace Dalnovo.Droid
{
    [Application(Debuggable = false)]
    public class App : Application
    {
        /// <summary>
        /// Current version of the app.
        /// </summary>
        public static string AppVersion { get; private set; }

        /// <summary>
        /// Container used to resolve dependencies for pages and views.
        /// </summary>
        public static UnityContainer Container { get; set; }

        public App(System.IntPtr h, Android.Runtime.JniHandleOwnership jho) : base(h, jho)
        {
        }

        public override async void OnCreate()
        {
            var context = ApplicationContext;

            //Get App Version
            var info = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            // Stored in a static so it can be read anywhere, and also passed into the WordPress
            // configuration below.
            AppVersion = info.VersionName;

            var settings = context.GetSharedPreferences(Constants.Prefs.PreferencesFileName, FileCreationMode.Private);

            // create unity container and register instances
            Container = new UnityContainer();
            Container.RegisterInstance(context);
            Container.RegisterInstance(settings);
            Container.RegisterInstance(new WordPressConfiguration { SiteUri = Constants.SiteBaseUrl, AppVersion = AppVersion });
            // RegisterType lets Unity build a new WordPress on each resolve, unlike the instances
            // registered above and below.
            Container.RegisterType<IWordPress, WordPress>();

            Container.RegisterInstance<IWordPressArticles>(new WordPressArticles(Container.Resolve<IWordPress>()));

            Container.RegisterType<IPushNotificationService, PushNotificationService>();

            var categorySettingsService = new CategorySettingsService(settings, Container.Resolve<IWordPress>());
            Container.RegisterInstance<ICategorySettingsService>(categorySettingsService);

            Container.RegisterType<ISettingsService, SettingsService>();

            // During startup, several initialization tasks must be executed.
            var initializationService = new InitializationService();
            initializationService.RegisterInitializationStep(() =>
            {
                Microsoft.Azure.Mobile.MobileCenter.Start("<MOBILE_CENTER_APP_ID>", typeof(Microsoft.Azure.Mobile.Analytics.Analytics), typeof(Microsoft.Azure.Mobile.Crashes.Crashes));
            });
            initializationService.RegisterInitializationStep(() => { return categorySettingsService.Initialize(); });
            // Resolved inside the lambda, so the push service is created only when this step runs,
            // not now.
            initializationService.RegisterInitializationStep(() => { Container.Resolve<IPushNotificationService>().Initialize(); });

            // Steps are only queued here; nothing in OnCreate runs them.
            Container.RegisterInstance<IInitializationService>(initializationService);

            base.OnCreate();
        }
    }
}

/*
 * Sets up the app's launcher screen. It first runs the initialization service resolved from the
 * app container, then inflates a layout with a toolbar, a navigation drawer list and a view pager
 * that holds an articles list and a recent-comments list. The toolbar's search action passes query
 * text to the articles fragment, and the category action opens a separate activity. Drawer row
 * positions are cast to MainMenuItem values and turned into intents for settings, HTML pages,
 * rating, sharing and mail.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Dalnovo.Droid.Helpers;
using Dalnovo.Droid.Services;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using SearchView = Android.Support.V7.Widget.SearchView;
using ActionBarDrawerToggle = Android.Support.V7.App.ActionBarDrawerToggle;

namespace Dalnovo.Droid
{
	[Activity (Label = "Dalnovo", MainLauncher = true)]
	public class MainActivity : AppCompatActivity
	{
		DrawerLayout drawerLayout;
		ListView leftDrawerList;
		ActionBarDrawerToggle mainMenuDrawerToggle;
		MainPageMenuItemsAdapter menuItems;
		/// <summary>
		/// Assigned in CreateMainPageFragments during InitializeUi; the search handlers and expand
		/// listener in OnCreateOptionsMenu read it, so the pager must be built before the menu is
		/// created.
		/// </summary>
		ArticlesList articlesListFragment;
		RecentCommentsList recentCommentsList;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// Runs before InitializeUi, so whatever it prepares is in place before the layout and
			// fragments are created.
			var initializationService = App.Container.Resolve<IInitializationService> ();
			initializationService.Initialize ();

			InitializeUi ();
		}

		void InitializeUi ()
		{
			SetContentView(Resource.Layout.MainActivity);

			// Set up the toolbar:
			var toolbar = FindViewById<Toolbar> (Resource.Id.toolbar);
			SetSupportActionBar (toolbar);
			SupportActionBar.Title = "Sparportal.example";

			// Set up the drawer:
			drawerLayout = FindViewById<DrawerLayout> (Resource.Id.drawer);
			leftDrawerList = FindViewById<ListView>(Resource.Id.left_drawer);
			menuItems = new MainPageMenuItemsAdapter (this);
			leftDrawerList.Adapter = menuItems;
			// The clicked row position is cast straight to MainMenuItem, so the adapter's row
			// order must match the enum values; a position with no matching case does nothing.
			leftDrawerList.ItemClick += (sender, args) => NavigateToMenuItem ((MainMenuItem)args.Position);

			// The two string resources describe opening and closing the drawer for accessibility
			// services.
			mainMenuDrawerToggle = new ActionBarDrawerToggle (this, drawerLayout, Resource.String.accessibility_open_menu, Resource.String.accessibility_close_menu);

			// As the drawer listener, the toggle follows the drawer's slide and open state to
			// update the home indicator.
			drawerLayout.SetDrawerListener (mainMenuDrawerToggle);
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			SupportActionBar.SetHomeButtonEnabled (true);
			SupportActionBar.SetIcon (Resource.Mipmap.ic_launcher);

			var viewPager = FindViewById<ViewPager> (Resource.Id.mainPager);
			viewPager.Adapter = new MainPageFragmentsAdapter (SupportFragmentManager, CreateMainPageFragments ());
			var appInfo = FindViewById<TextView> (Resource.Id.menu_app_info);
			appInfo.Text = "Anwendungsversion " + App.AppVersion;
		}


		protected override void OnPostCreate (Bundle savedInstanceState)
		{
			base.OnPostCreate (savedInstanceState);

			// Called after the activity state is restored so the toggle's indicator matches
			// whether the drawer is open.
			mainMenuDrawerToggle.SyncState ();
		}
			

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			// Use Android app bar feature to show main menu items:
			MenuInflater.Inflate (Resource.Menu.menu_main, menu);

			var menuSearch = menu.FindItem (Resource.Id.action_search);
			// Expanding or collapsing the search action is reported to a listener built around the
			// articles fragment.
			MenuItemCompat.SetOnActionExpandListener(menuSearch, new SearchViewExpandListener(articlesListFragment));
			var searchView = MenuItemCompat.GetActionView (menuSearch).JavaCast <SearchView> ();
			searchView.QueryTextChange += (s, e) => articlesListFragment.FilterList(e.NewText);
			searchView.QueryTextSubmit += (s, e) => {
				articlesListFragment.FilterList(e.Query);
				// Marks the submit as consumed, after filtering with the final query.
				e.Handled = true;
			};

			return base.OnCreateOptionsMenu (menu);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			if (item.ItemId == Resource.Id.action_category) {
				OpenCategories ();
				return true;
			}
			// The toggle consumes presses on the home button, which opens or closes the drawer.
			if (mainMenuDrawerToggle.OnOptionsItemSelected (item)) {
				// This handles the case where the back arrow (new MAterial Design) gets touched.
				return true;
			}

			return base.OnOptionsItemSelected (item);
		}

		void OpenCategories ()
		{
			var intent = new Intent (this, typeof(CategoriesActivity));
			StartActivity (intent);
		}

		List<Android.Support.V4.App.Fragment> CreateMainPageFragments ()
		{
			articlesListFragment = ArticlesList.CreateInstance(string.Empty);
			recentCommentsList = new RecentCommentsList ();
			// The articles list comes first and the recent comments second in the list given to
			// MainPageFragmentsAdapter.
			var fragments = new List<Android.Support.V4.App.Fragment> ();
			fragments.Add (articlesListFragment);
			fragments.Add (recentCommentsList);

			return fragments;
		}


		void NavigateToMenuItem (MainMenuItem menuItem)
		{
			switch (menuItem) {
			case MainMenuItem.Settings:
				var settingsIntent = new Intent (this, typeof(SettingsActivity));
				StartActivity (settingsIntent);
				break;
			case MainMenuItem.FAQ:
				StartFaqActivity ();
				break;
			case MainMenuItem.Rate:
				StartRateAppActivity ();
				break;
			case MainMenuItem.Share:
				StartShareAppActivity ();
				break;
			case MainMenuItem.Contact:
				StartSendMailActivity ();
				break;
			case MainMenuItem.Imprint:
				StartImprintActivity ();
				break;
			}
		}


		void StartRateAppActivity ()
		{
			// The market scheme targets an installed store app. If no activity can handle it,
			// StartActivity throws ActivityNotFoundException and the catch opens the store's web
			// page for the same package instead.
			var uri = Android.Net.Uri.Parse ("market://details?id=" + PackageName);
			var goToMarket = new Intent (Intent.ActionView, uri);
			try {
				StartActivity (goToMarket);
			} catch (ActivityNotFoundException) {
				StartActivity (new Intent (Intent.ActionView, Android.Net.Uri.Parse ("http://play.google.com/store/apps/details?id=" + PackageName)));
			}
		}


		void StartSendMailActivity ()
		{
			// The subject includes App.AppVersion and is URI-encoded so spaces and special
			// characters survive in the mailto query. The body is an encoded empty string.
			string mailTo = "mailto:mail@sparportal.example?subject=" +
				Android.Net.Uri.Encode (string.Format("Kontaktaufnahme aus der Sparportal.example Android App {0}", App.AppVersion)) + "&body=" +
				Android.Net.Uri.Encode ("");
			// SENDTO with mailto data limits the handlers to mail apps, and the chooser lets the
			// user pick one each time.
			var emailIntent = new Intent (Intent.ActionSendto);
			emailIntent.SetData (Android.Net.Uri.Parse (mailTo));
			var intent = Intent.CreateChooser (emailIntent, "E-Mail an Sparportal.example senden");
			StartActivity (intent);
		}


		void StartShareAppActivity ()
		{
			Intent shareIntent = new Intent(Intent.ActionSend);
			shareIntent.SetType("text/plain");
			shareIntent.PutExtra(Intent.ExtraSubject, "Schau dir mal die Sparportal.example App an!");
			// The shared text builds a store link from PackageName, so it points to whichever
			// package is running.
			shareIntent.PutExtra(Intent.ExtraText, string.Format ("Hol dir die Sparportal.example App hier: http://play.google.com/store/apps/details?id={0}", PackageName));

			StartActivity(Intent.CreateChooser(shareIntent, "Sparportal.example weiterempfehlen"));
		}

		void StartImprintActivity ()
		{
			var intent = new Intent (this, typeof(HtmlViewActivity));
			// Imprint and FAQ both open HtmlViewActivity and differ only in the type name passed
			// as a string under this key.
			intent.PutExtra (IntentExtraKey.HtmlViewActivityType.ToString (), HtmlViewActivity.HtmlViewActivityType.Imprint.ToString ());
			StartActivity (intent);
		}

		void StartFaqActivity ()
		{
			var intent = new Intent (this, typeof(HtmlViewActivity));
			intent.PutExtra (IntentExtraKey.HtmlViewActivityType.ToString (), HtmlViewActivity.HtmlViewActivityType.FAQ.ToString ());
			StartActivity (intent);
		}
	}
}

/*
 * Lists the blog categories and opens a category's articles when one is tapped. OnCreate sets up
 * the toolbar with an up button and wires the list's click handler. The first OnResume fetches the
 * categories through IWordPress behind a progress layout and fills the list through a
 * CategoriesAdapter. A tap passes the chosen category's id and name to CategoryViewActivity as
 * intent extras keyed by IntentExtraKey names.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using System.Diagnostics.Contracts;
using System;
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Content;
using PririTor.Model;
using Android.Views;
using Dalnovo.Droid.Helpers;

namespace Dalnovo.Droid
{
	[Activity (Label = "CategoriesActivity")]			
	public class CategoriesActivity : AppCompatActivity
	{
		/// <summary>
		/// Set after the first load attempt, so later resumes, for example on returning from a
		/// category, don't fetch again.
		/// </summary>
		private bool initialized = false;
        private CategoriesAdapter categoriesAdapter;
        private ListView listViewCategories;
        private ViewGroup progressLayout;
        private PririTor.IWordPress _wordPress;

        protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
            _wordPress = App.Container.Resolve<PririTor.IWordPress>();
            SetContentView (Resource.Layout.CategoriesActivity);

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.Title = "Kategorien";
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetIcon(Resource.Drawable.icon);

            listViewCategories = FindViewById<ListView>(Resource.Id.listViewCategories);
            listViewCategories.ItemClick += OnCategoryItemClicked;
            progressLayout = FindViewById<LinearLayout>(Resource.Id.progressL);
            progressLayout.Visibility = ViewStates.Gone;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar's home button closes this activity and returns to whatever started it.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

		protected async override void OnResume ()
		{
			base.OnResume ();

			if (!initialized) {
                progressLayout.Visibility = ViewStates.Visible;
                await LoadCategories();
                progressLayout.Visibility = ViewStates.Gone;
                // The flag is set even when the fetch failed, so a failed load is not retried on
                // later resumes and the list stays empty.
                initialized = true;
			}
		}

		private async System.Threading.Tasks.Task LoadCategories (string filter = null)
        {
            var result = await _wordPress.GetCategoriesAsync();
            if (result != null && result.Status == PririTor.ResultCode.Success)
            {
                // A new adapter is built over the fetched list; when the fetch fails, no adapter
                // is set.
                categoriesAdapter = new CategoriesAdapter(this, result.Data);
                listViewCategories.Adapter = categoriesAdapter;
            }
        }

        private void OnCategoryItemClicked(object sender, AdapterView.ItemClickEventArgs e) 
        {
            // e.Position indexes the same list the adapter was built from.
            var category = this.categoriesAdapter[e.Position];
            if (category != null)
            {
                var newIntent = new Intent(this, typeof(CategoryViewActivity));
                newIntent.PutExtra(IntentExtraKey.CategoryViewActivityCategoryId.ToString(), category.Id);
                newIntent.PutExtra(IntentExtraKey.CategoryViewActivityCategoryName.ToString(), category.Name);
                StartActivity(newIntent);
            }
        }

    }

}

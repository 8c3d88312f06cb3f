/*
 * Hosts the article list for one category. It reads the category id and name that
 * CategoriesActivity put in the intent, shows the name in the toolbar with an up button, and
 * places an ArticlesList fragment for that id into the fragment container.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Dalnovo.Droid.Helpers;
using Android.Support.V7.App;

namespace Dalnovo.Droid
{
    [Activity(Label = "CategoryViewActivity")]
    public class CategoryViewActivity : AppCompatActivity
    {
        private ArticlesList articlesListFragment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.CategoryViewActivity);

            var categoryId = this.Intent.GetStringExtra(IntentExtraKey.CategoryViewActivityCategoryId.ToString());
            var categoryName = this.Intent.GetStringExtra(IntentExtraKey.CategoryViewActivityCategoryName.ToString());

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            // The name is passed through FromHtml here as it is in the category list, so it looks
            // the same in both places.
            SupportActionBar.TitleFormatted = categoryName.FromHtml();
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetIcon(Resource.Drawable.icon);

            articlesListFragment = ArticlesList.CreateInstance(categoryId);
            // Replace swaps out any fragment already in the container, so only one list is shown.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, articlesListFragment).Commit();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

    }
}

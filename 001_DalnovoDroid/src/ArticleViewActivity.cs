/*
 * Shows one article at a time in a swipeable pager and offers actions on whichever article is on
 * screen. OnCreate reads the article and category ids from the starting intent, builds the
 * fragment adapter for that category and jumps to the article's position. Every later action reads
 * the current pager position and fetches the cached article at that position from
 * IWordPressArticles. The comment-count badge in the action bar is filled when the menu is built,
 * and between OnStart and OnStop it is refreshed on each page change.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using PririTor;
using PririTor.Model;
using Dalnovo.Droid.Helpers;
using Android.Content;
using Android.Net;
using Android.App;
using Android.Widget;



using Dalnovo.Droid.Services;

using Android.Support.V7.Widget;

namespace Dalnovo.Droid
{
    [Activity(Label = "ArticleViewActivity", ParentActivity = typeof(MainActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "dalnovo.droid.MainActivity")]
    public class ArticleViewActivity : AppCompatActivity
    {
        private ViewPager articleViewPager;
        /// <summary>
        /// Also carries the category id that all cached-article lookups below use, so those lookups
        /// and the pages share one category.
        /// </summary>
        private ArticleViewFragmentAdapter articleFragmentAdapter;
        private TextView textViewCommentCount;

        private ISettingsService _settings;
        private IWordPressArticles _articles;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _settings = App.Container.Resolve<ISettingsService>();
            _articles = App.Container.Resolve<IWordPressArticles>();
            SetContentView (Resource.Layout.activity_article_view);

            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.Title = "Deal";
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);


            string articleId = Intent.GetStringExtra(IntentExtraKey.ArticleViewActivityArticleId.ToString());
            string articleTitle = Intent.GetStringExtra(IntentExtraKey.ArticleViewActivityArticleTitle.ToString());
            string categoryId = Intent.GetStringExtra(IntentExtraKey.ArticleViewActivityCategoryId.ToString());


            articleViewPager = FindViewById<ViewPager>(Resource.Id.articleViewPager);
            articleFragmentAdapter = new ArticleViewFragmentAdapter (categoryId, SupportFragmentManager, _articles);

            articleViewPager.Adapter = articleFragmentAdapter;
            // Jumps straight to the tapped article without animation. The true flag here matches
            // indexReversed: true in every GetCachedArticle call in this class.
            articleViewPager.SetCurrentItem (_articles.GetArticlePosition(categoryId, articleId, true), false);

           
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Paired with the removal in OnStop so a stopped-and-restarted activity holds exactly
            // one handler. Adding it without the removal would run UpdateBadgeCount once more per
            // restart.
            articleViewPager.PageSelected += OnViewPagerPageSelected;
        }

        protected override void OnStop()
        {
            base.OnStop();
            articleViewPager.PageSelected -= OnViewPagerPageSelected;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The stored counter stays in 0..9 because it is saved modulo 10. A stored 0 shows the
            // toast and saves 1, and 1 through 9 stay silent and save 2..9 and then 0. So the hint
            // appears on the 1st, 11th, 21st resume and so on.
            int showToastDelayCounter = _settings.GetSetting<int>("SwipeToastCounter", 0);
            if (showToastDelayCounter % 10 == 0) // only show every x times
            {
                // show toast info
                Toast.MakeText(this, "Wische nach links und rechts um zwischen den Deals wechseln.", ToastLength.Short).Show();
            }

            showToastDelayCounter++;
            _settings.SetSetting("SwipeToastCounter", showToastDelayCounter % 10);
        }

        #region Action Bar

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.ArticleViewMenu, menu);
            
            var item = menu.FindItem(Resource.Id.action_comments_count);
            // The badge is a custom action view, which takes the touches itself, so its Click is
            // forwarded to OnOptionsItemSelected to reach the action_comments_count case.
            var relativeLayout = (RelativeLayout)item.ActionView;

            relativeLayout.Click += (s, e) =>
            {
                OnOptionsItemSelected (item);
            };

            // Until this runs, textViewCommentCount is null and UpdateBadgeCount does nothing, so
            // the badge is filled here for the page already showing.
            textViewCommentCount = (TextView)relativeLayout.FindViewById(Resource.Id.badgeCount);

            int selectedArticlePosition = articleViewPager.CurrentItem;
            UpdateBadgeCount(selectedArticlePosition);
         
            return base.OnCreateOptionsMenu(menu);
        }

        private void OnViewPagerPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            UpdateBadgeCount (e.Position);
        }

        private void UpdateBadgeCount(int articlePosition)
        {
            // Page changes can arrive before the menu exists. The early return skips them, and
            // OnCreateOptionsMenu fills the badge later.
            if (textViewCommentCount == null)
                return;

            Article article = _articles.GetCachedArticle(articleFragmentAdapter.CategoryId, articlePosition, true);
            // If the article isn't in the cache, the badge keeps its previous text.
            if (article != null)
            {
                textViewCommentCount.Text = article.NumComments.ToString();
            }
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // Up just finishes, which returns to whichever screen started this activity.
                    Finish();
                    return true;

                case Resource.Id.action_settings:
                    OpenSettings();
                    return true;

                case Resource.Id.action_external_view:
                    OpenArticleInBrowser ();
                    return true;

                case Resource.Id.action_share:
                    ShareArticle();
                    return true;

                case Resource.Id.action_comments_count:
                    OpenArticleComments();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }
         
        private void OpenSettings()
        {
            var settingsIntent = new Intent(this, typeof(SettingsActivity));
            StartActivity(settingsIntent);
        }

        private void OpenArticleInBrowser()
        {
            Article article = _articles.GetCachedArticle(articleFragmentAdapter.CategoryId, articleViewPager.CurrentItem, indexReversed: true);
            if (article != null)
            {
                // Builds a short post link from the site base and the id; for id 42 this gives the
                // base followed by /?p=42.
                var uri = Android.Net.Uri.Parse(string.Format("{0}/?p={1}", Constants.SiteBaseUrl, article.Id));
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
        }

        private void ShareArticle()
        {
            Article article = _articles.GetCachedArticle(articleFragmentAdapter.CategoryId, articleViewPager.CurrentItem, true);
            if (article != null)
            {
                var share = new Intent(Intent.ActionSend);
                share.SetType("text/plain");
                share.PutExtra(Intent.ExtraSubject, article.Title);
                share.PutExtra(Intent.ExtraText, string.Format("{0}/?p={1}", Constants.SiteBaseUrl, article.Id));
                // Shares the same ?p= link as the browser action, with the title as subject,
                // through the system chooser.
                StartActivity(Intent.CreateChooser(share, "Deal mitteilen"));
            }
        }


        private void OpenArticleComments()
        {
            Article article = _articles.GetCachedArticle(articleFragmentAdapter.CategoryId, articleViewPager.CurrentItem, indexReversed: true);
            if (article != null)
            {
                var commentsIntent = new Intent(this, typeof(ArticleCommentsActivity));
                commentsIntent.PutExtra(IntentExtraKey.ArticleCommentsActivityArticleId.ToString(), article.Id);
                commentsIntent.PutExtra(IntentExtraKey.ArticleCommentsActivityArticleTitle.ToString(), article.Title);

                StartActivity(commentsIntent);
            }
        }

        #endregion
    }
}

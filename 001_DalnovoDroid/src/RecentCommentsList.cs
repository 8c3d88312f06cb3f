/*
 * Fragment listing recent comments across articles, with pull-to-refresh and an error message when
 * loading fails. The first resume and each refresh both go through LoadRecentComments, which
 * replaces the adapter only on success. Tapping a comment opens its comments screen on top of a
 * built back stack that contains the article pager and that screen's declared parents.
 */
using System;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using PririTor;
using System.Collections.Generic;
using PririTor.Model;
using Android.Support.V4.Widget;
using Android.App;
using Android.Content;
using Dalnovo.Droid.Helpers;

namespace Dalnovo.Droid
{
    public class RecentCommentsList : Android.Support.V4.App.Fragment
    {
        private ListView listViewRecentComments;
        private IList<Comment> recentComments;
        private SwipeRefreshLayout refresher;
        private ViewGroup progressLayout;
        /// <summary>
        /// Null until the first successful load, so the list shows nothing before that.
        /// </summary>
        private CommentsAdapter commentsAdapter;
        private ViewGroup layoutErrorMessage;
        private TextView textViewErrorMessage;
        private bool initialized;
        private IWordPress _wordPress;

        public RecentCommentsList()
        {
            initialized = false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Resolved here rather than in OnCreate, so it is set again each time the view is
            // created.
            _wordPress = App.Container.Resolve<IWordPress>();
            View rootView = inflater.Inflate(Resource.Layout.RecentCommentsList, container, false);

            listViewRecentComments = rootView.FindViewById<ListView>(Resource.Id.articleListView);
            // On a rebuilt view this reattaches the last loaded comments without fetching again.
            listViewRecentComments.Adapter = commentsAdapter;
            listViewRecentComments.ItemClick += OnCommentItemClicked;

            refresher = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.Refresher);
            refresher.Refresh += async (sender, e) =>
            {
                await LoadRecentComments();
                refresher.Refreshing = false;
            };

            progressLayout = rootView.FindViewById<LinearLayout>(Resource.Id.progressLayout);
            progressLayout.Visibility = ViewStates.Gone;

            layoutErrorMessage = rootView.FindViewById<LinearLayout>(Resource.Id.layoutErrorMessage);
            layoutErrorMessage.Visibility = ViewStates.Gone;
            textViewErrorMessage = rootView.FindViewById<TextView>(Resource.Id.textViewErrorMessage);

            return rootView;
        }

        public override void OnDestroyView()
        {
            listViewRecentComments.ItemClick -= OnCommentItemClicked;
            base.OnDestroyView();
        }

        public override async void OnResume()
        {
            base.OnResume();
            // Only the first resume loads; refresh covers later updates.
            if (!initialized)
            {
                progressLayout.Visibility = ViewStates.Visible;
                await LoadRecentComments();
                progressLayout.Visibility = ViewStates.Gone;
                initialized = true;
            }
        }

        private async System.Threading.Tasks.Task LoadRecentComments()
        {
            var result = await _wordPress.GetRecentCommentsAsync();
            if (result.Status == ResultCode.OK)
            {
                recentComments = result.Data;
                commentsAdapter = new CommentsAdapter(Activity, recentComments, true);
                listViewRecentComments.Adapter = commentsAdapter;
                layoutErrorMessage.Visibility = ViewStates.Gone;
            }
            else
            {
                // The earlier adapter stays, so old comments remain visible beneath the error.
                layoutErrorMessage.Visibility = ViewStates.Visible;
                textViewErrorMessage.Text = "Die aktuellen Kommentare können gerade nicht geladen werden.\nVersuche es später noch einmal.";
            }

        }

        private void OnCommentItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            // commentsAdapter holds the list that was tapped, since it is replaced together with
            // the ListView's adapter.
            Comment comment = commentsAdapter[e.Position];

            Intent commentsIntent = new Intent(Activity, typeof(ArticleCommentsActivity));
            commentsIntent.PutExtra(IntentExtraKey.ArticleCommentsActivityArticleId.ToString(), comment.PostId);
            commentsIntent.PutExtra(IntentExtraKey.ArticleCommentsActivityCommentId.ToString(), comment.Id);
			commentsIntent.PutExtra(IntentExtraKey.ArticleCommentsActivityArticleTitle.ToString(), comment.ArticleTitle);

            // Start activity preserving the history stack
            // back to ArticleListFragment for Phone
            Intent articleViewIntent = new Intent(Activity, typeof(ArticleViewActivity));
            articleViewIntent.PutExtra(IntentExtraKey.ArticleViewActivityArticleId.ToString(), comment.PostId);
            articleViewIntent.PutExtra(IntentExtraKey.ArticleViewActivityArticleTitle.ToString(), comment.ArticleTitle);
			// An empty category id is passed because a comment carries none, so
			// ArticleViewActivity looks up the post with an empty category.
			articleViewIntent.PutExtra(IntentExtraKey.ArticleViewActivityCategoryId.ToString(), string.Empty);


            Android.App.TaskStackBuilder taskBuilder = Android.App.TaskStackBuilder.Create(Activity);
            // AddNextIntentWithParentStack also adds the parents declared for ArticleViewActivity,
            // here MainActivity, so Back from comments leads to the article and then to the main
            // screen.
            taskBuilder.AddNextIntentWithParentStack(articleViewIntent);
            taskBuilder.AddNextIntent(commentsIntent);
            // Starts the whole stack in one step; only the comments screen on top is shown at
            // first.
            taskBuilder.StartActivities();
        }
    }

}

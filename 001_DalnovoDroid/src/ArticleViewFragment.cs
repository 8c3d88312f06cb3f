/*
 * Shows one article in a fragment. The article id and a title travel in the fragment's arguments,
 * and the title is shown at once. Each time the fragment resumes, the article is fetched through
 * the resolved IWordPress service and its HTML body is put into a WebView. A progress layout
 * covers the fetch, and an error panel with a fixed German message is shown when the fetch fails.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Dalnovo.Droid.Helpers;
using PririTor;
using Android.Widget;
using Android.Webkit;

namespace Dalnovo.Droid
{
    public class ArticleViewFragment : Android.Support.V4.App.Fragment
    {
        private WebView _webView;
        private ViewGroup _progressLayout;
        private ViewGroup _layoutErrorMessage;
        private TextView _textViewErrorMessage;
        private TextView _textViewArticleTitle;
        /// <summary>
        /// Holds the last successfully loaded article and stays null until a fetch succeeds.
        /// </summary>
        private PririTor.Model.Article _article;
        private string _articleId;
        private IWordPress _wordPress;

        /// <summary>
        /// Both values go into the Arguments bundle rather than into fields, so OnCreateView can
        /// read them back even when the system recreates the fragment.
        /// </summary>
        public static ArticleViewFragment CreateInstance(string articleId, string articleTitle)
        {
            var fragment = new ArticleViewFragment();
            var bundle = new Bundle();
            bundle.PutString("ArticleId", articleId);
            bundle.PutString("ArticleTitle", articleTitle);
            fragment.Arguments = bundle;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _articleId = Arguments.GetString("ArticleId");
            string articleTitle = Arguments.GetString("ArticleTitle");
            _wordPress = App.Container.Resolve<IWordPress>();

            View view = inflater.Inflate(Resource.Layout.ArticleViewFragment, container, false);

            _textViewArticleTitle = view.FindViewById<TextView>(Resource.Id.textViewArticleTitle);
            _textViewArticleTitle.Text = articleTitle;

            _webView = view.FindViewById<WebView>(Resource.Id.webView);
            _webView.Settings.JavaScriptEnabled = true;

            _progressLayout = view.FindViewById<LinearLayout>(Resource.Id.progressL);
            // Both panels start hidden; OnResume and LoadArticle switch them on and off.
            _progressLayout.Visibility = ViewStates.Gone;

            _layoutErrorMessage = view.FindViewById<LinearLayout>(Resource.Id.layoutErrorMessageView);
            _layoutErrorMessage.Visibility = ViewStates.Gone;
            _textViewErrorMessage = view.FindViewById<TextView>(Resource.Id.textViewErrorMessage);

            return view;
        }

        /// <summary>
        /// The fetch runs on every resume, not only the first, so coming back to the fragment
        /// reloads the article. The progress layout stays visible until LoadArticle's await
        /// completes.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();

            _progressLayout.Visibility = ViewStates.Visible;

            await LoadArticle();

            _progressLayout.Visibility = ViewStates.Gone;
        }

        private async System.Threading.Tasks.Task LoadArticle()
        {
            // Without an id there is nothing to fetch, and the method returns with neither content
            // nor the error panel shown.
            if (string.IsNullOrEmpty(_articleId))
            {
                return;
            }

            var article = await _wordPress.GetArticleAsync(_articleId);

            // A null result and any status other than Success are treated alike and show the error
            // message.
            if (article != null && article.Status == ResultCode.Success)
            {
                _article = article.Data;
                // The title from the server replaces the one passed in the arguments.
                _textViewArticleTitle.Text = _article.Title;

                var html = _article.Description;

                // The article HTML is rendered as it is, with JavaScript enabled; unlike LoadData,
                // LoadDataWithBaseURL doesn't read "%" and "#" as URL escapes.
                _webView.LoadDataWithBaseURL(null, html, "text/html", "utf-8", null);
                // Hides an error panel left visible by an earlier failed resume.
                _layoutErrorMessage.Visibility = ViewStates.Gone;
            }
            else 
            {
                _layoutErrorMessage.Visibility = ViewStates.Visible;
                _textViewErrorMessage.Text = "Der Deal kann gerade nicht geladen werden.\nVersuche es später noch einmal.";
            }
        }

    }
}

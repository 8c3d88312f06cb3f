/*
 * Fragment listing the articles of one category, with pull-to-refresh, a delayed text filter and
 * navigation to the article pager on tap. The category id travels in the fragment's Arguments
 * bundle, set by CreateInstance and read back in OnCreateView. Every load goes through
 * LoadArticlesAsync, whether it is the first one in OnResume, a refresh or a search. That method
 * builds a fresh EndlessArticlesAdapter and installs it only if its first page loads, while
 * _loading blocks item taps during the load.
 */
using System;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.OS;
using Android.Content;
using Android.Provider;
using PririTor.Model;
using Android.Content.Res;
using Android.App;
using System.Threading.Tasks;

using Dalnovo.Droid;
using Dalnovo.Droid.Helpers;

using Dalnovo.Droid.Services;

namespace Dalnovo.Droid
{
    public class ArticlesList : Android.Support.V4.App.Fragment
    {
        private string _categoryId = string.Empty;
        private ListView _listViewArticles; 
        private EndlessArticlesAdapter _articlesAdapter;
        private SwipeRefreshLayout _refresher;
        private ViewGroup _progressLayout;
        private bool _initialized;
        private ViewGroup layoutErrorMessage;
        private TextView textViewErrorMessage;

        private DeferredAction deferredSearchAction;
        private readonly TimeSpan searchDelay = TimeSpan.FromMilliseconds(600);
        private string _searchText;
        private ImageLoader _imageLoader;
		private bool _loading;
        private IWordPressArticles _articles;

        public ArticlesList()
        {
            _initialized = false;
        }

        /// <summary>
        /// Storing the id in Arguments rather than a field lets Android restore it when it
        /// recreates the fragment through the parameterless constructor.
        /// </summary>
        public static ArticlesList CreateInstance(string categoryId)
        {
            ArticlesList fragment = new ArticlesList();

            Bundle categoryBundle = new Bundle();
            categoryBundle.PutString("CategoryId", categoryId);
            fragment.Arguments = categoryBundle;

            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _articles = App.Container.Resolve<IWordPressArticles>();
            _imageLoader = new ImageLoader();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootView = inflater.Inflate(Resource.Layout.ArticlesList, container, false);

            _categoryId = Arguments.GetString("CategoryId");

            //
            // View Handling
            //
            _listViewArticles = rootView.FindViewById<ListView>(Resource.Id.articleListView);
            // This is null on the first view. After the view is rebuilt, it reattaches the adapter
            // from the last successful load, so the list returns without reloading.
            _listViewArticles.Adapter = _articlesAdapter;

            _listViewArticles.ItemClick += OnArticleItemClicked;

            _refresher = rootView.FindViewById<SwipeRefreshLayout> (Resource.Id.Refresher);
            _refresher.Refresh += async (sender, e) =>
            {
                // Reloads with the current _searchText, so a refresh keeps an active filter.
                await LoadArticlesAsync(_searchText);
                _refresher.Refreshing = false;
            };

            _progressLayout = rootView.FindViewById<LinearLayout>(Resource.Id.progressLayout);
            _progressLayout.Visibility = ViewStates.Gone;

            layoutErrorMessage = rootView.FindViewById<LinearLayout>(Resource.Id.layoutErrorMessage);
            layoutErrorMessage.Visibility = ViewStates.Gone;
            textViewErrorMessage = rootView.FindViewById<TextView>(Resource.Id.textViewErrorMessage);
           
            return rootView;
        }

        public override void OnDestroyView()
        {
            _listViewArticles.ItemClick -= OnArticleItemClicked;
            base.OnDestroyView();
        }

        public override async  void OnResume()
        {
            base.OnResume();
            // Loads only on the first resume; later resumes keep the list as it is.
            if (!_initialized)
            {
                _progressLayout.Visibility = ViewStates.Visible;
                await LoadArticlesAsync();
                _progressLayout.Visibility = ViewStates.Gone;
                _initialized = true;
            }
        }

        private async Task LoadArticlesAsync(string filter = null)
        {
			_loading = true;

            if (_listViewArticles == null)
            {
                return;
            }

			// The new adapter stays local until LoadFirstPage succeeds, so a failed load leaves
			// the previous list in place under the error message.
			var articlesAdapter = new EndlessArticlesAdapter (Activity, filter, _categoryId, _imageLoader, _articles);

			if (await articlesAdapter.LoadFirstPage())
			{
				_articlesAdapter = articlesAdapter;
	            _listViewArticles.Adapter = _articlesAdapter;
				layoutErrorMessage.Visibility = ViewStates.Gone;
			} else
			{
				layoutErrorMessage.Visibility = ViewStates.Visible;
				textViewErrorMessage.Text = "Die aktuellen Deals können gerade nicht geladen werden.\nVersuche es später noch einmal.";
			}

			_loading = false;
        }
         
        private void OnArticleItemClicked (object sender, AdapterView.ItemClickEventArgs e)
        {
			// Ignoring taps during a load keeps e.Position from being read against an adapter that
			// is about to be replaced.
			if (_loading)
			{
				return;
			}

            Article article = _articlesAdapter [e.Position];
            if (article != null) 
            {
                Intent intent = new Intent(Activity, typeof(ArticleViewActivity));
                intent.PutExtra (IntentExtraKey.ArticleViewActivityArticleId.ToString(), article.Id);
                intent.PutExtra(IntentExtraKey.ArticleViewActivityArticleTitle.ToString(), article.Title);
                intent.PutExtra(IntentExtraKey.ArticleViewActivityCategoryId.ToString(), _categoryId);
                StartActivity(intent);
            }
        }

        public void FilterList(string searchText)
        {
            // Texts shorter than three characters are ignored and leave any earlier filter in
            // effect; for example "ab" does nothing, while "abc" searches.
            if (string.IsNullOrEmpty(searchText) || searchText.Length < 3)
            {
                return;
            }
            _searchText = searchText;
            if (deferredSearchAction == null)
            {
                // Created once and reused. The delayed call reads _searchText when it runs, so it
                // searches with the latest accepted text rather than the text of the call that
                // scheduled it.
                deferredSearchAction = DeferredAction.Create(async () => { await LoadArticlesFiltered(); });
            }
            deferredSearchAction.Defer(searchDelay);
        }

        public Task ResetFilterAsync()
        {
            _searchText = null;
            return LoadArticlesAsync(_searchText);
        }

        private Task LoadArticlesFiltered()
        {
            return LoadArticlesAsync(_searchText);
        }
    }
}

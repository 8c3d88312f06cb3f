/*
 * While the cache holds fewer articles than the total count, adds a loading row after the cached
 * articles, and binding that row fetches the next page. Article rows, view types and enabling come
 * from the wrapped ArticlesAdapter, whose change notifications are passed on through
 * NotifyingDataSetObserver, so a page arriving in the cache refreshes this list. LoadFirstPage
 * must run first: _totalCount stays 0 until then, and no loading row appears.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Dalnovo.Droid.EndlessScrolling;
using Dalnovo.Droid.Helpers;
using Dalnovo.Droid.Services;
using PririTor.Model;

namespace Dalnovo.Droid
{
    /// <summary>
    /// The deals of a category or a search, page by page: while fewer are cached than counted, a
    /// last row shows that more are loading, and showing it loads the next page.
    /// </summary>
    class EndlessArticlesAdapter : AdapterWrapper<Article>
    {
        private readonly Activity _activity;
        private readonly string _filter;
        private readonly string _categoryId;
        private readonly IWordPressArticles _articles;
        private int _totalCount;
        private bool _loadingPage;

        public EndlessArticlesAdapter(Activity activity, string filter, string categoryId, ImageLoader imageLoader, IWordPressArticles articles)
            : base(new ArticlesAdapter(activity, categoryId, imageLoader, articles))
        {
            _activity = activity;
            _filter = filter;
            _categoryId = categoryId;
            _articles = articles;
            // Without this observer, a new page would refresh only the wrapped adapter, and the
            // list bound to this one would not see it.
            WrappedAdapter.RegisterDataSetObserver(new NotifyingDataSetObserver(NotifyDataSetChanged, NotifyDataSetInvalidated));
        }

        /// <summary>
        /// Restarts the category's cache with the count and the first page; true when the page
        /// came.
        /// </summary>
        public async Task<bool> LoadFirstPage()
        {
            // The count is fetched before the first page so that Count can decide about the
            // loading row. Only the page's arrival is reported back.
            _totalCount = await _articles.GetArticlesCountAsync(_filter, _categoryId);
            var page = await _articles.GetArticlesRangeAsync(0, _filter, _categoryId);
            return page != null;
        }

        public override int Count
        {
            // For example, 20 cached of 45 gives 21 rows, the last one being the loading row. With
            // all 45 cached, or before the count is known, there is no extra row.
            get { return WrappedAdapter.Count < _totalCount ? WrappedAdapter.Count + 1 : WrappedAdapter.Count; }
        }

        public override Article this[int index]
        {
            // The loading row has no article and gives null.
            get { return index < WrappedAdapter.Count ? WrappedAdapter[index] : null; }
        }

        public override int ViewTypeCount
        {
            get { return WrappedAdapter.ViewTypeCount + 1; }
        }

        public override int GetItemViewType(int position)
        {
            // The loading row takes the type number one past the wrapped types, e.g. 1 when the
            // wrapped adapter has one type, so the list never recycles an article row into it or
            // the reverse.
            return position < WrappedAdapter.Count ? WrappedAdapter.GetItemViewType(position) : WrappedAdapter.ViewTypeCount;
        }

        public override bool IsEnabled(int position)
        {
            // The loading row cannot be clicked.
            return position < WrappedAdapter.Count && WrappedAdapter.IsEnabled(position);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (position < WrappedAdapter.Count)
            {
                return WrappedAdapter.GetView(position, convertView, parent);
            }

            // Each bind of the loading row asks for the next page. A new row is inflated every
            // time, since convertView is not reused here.
            LoadNextPage();
            return _activity.LayoutInflater.Inflate(Resource.Layout.ArticleLoadingRow, parent, false);
        }

        private async void LoadNextPage()
        {
            // Binding the loading row again while a page is in flight starts no second request.
            if (_loadingPage)
            {
                return;
            }
            _loadingPage = true;
            // The offset is the number of cached articles, so 20 cached fetches from 20. The
            // result comes back through the cache's callback, not through this call.
            await _articles.GetArticlesRangeAsync(WrappedAdapter.Count, _filter, _categoryId);
            _loadingPage = false;
        }
    }
}

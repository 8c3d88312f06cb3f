/*
 * Binds the cached articles of one category to list rows without keeping a list of its own. Count
 * and the indexer ask IWordPressArticles on each call, and the registered callback calls
 * NotifyDataSetChanged, so the list view reads the cache again whenever it changes.
 * EndlessArticlesAdapter wraps this adapter and adds the loading row.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Dalnovo.Droid.Helpers;
using Dalnovo.Droid.Services;
using PririTor.Model;

namespace Dalnovo.Droid
{
    /// <summary>
    /// One row a deal of the category's cached articles, oldest loaded first; the cache tells it
    /// of every new page.
    /// </summary>
    class ArticlesAdapter : BaseAdapter<Article>
    {
        private readonly Activity _activity;
        private readonly string _categoryId;
        private readonly ImageLoader _imageLoader;
        private readonly IWordPressArticles _articles;

        public ArticlesAdapter(Activity activity, string categoryId, ImageLoader imageLoader, IWordPressArticles articles)
        {
            _activity = activity;
            _categoryId = categoryId;
            _imageLoader = imageLoader;
            _articles = articles;
            _articles.RegisterDataSetChangedCallback(NotifyDataSetChanged);
        }

        public override int Count
        {
            get { return _articles.GetCachedArticlesCount(_categoryId); }
        }

        public override Article this[int position]
        {
            get { return _articles.GetCachedArticle(_categoryId, position, false); }
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the row id, so ids are not tied to an article and shift if
            // the cached order changes.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is rebound field by field below, so the ArticleRow layout must
            // contain every id looked up.
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.ArticleRow, parent, false);
            var article = this[position];

            view.FindViewById<TextView>(Resource.Id.textViewTitle).SetText(article.Title.FromHtml(), TextView.BufferType.Spannable);
            // Day, month and year with a 24-hour time, so a quarter past two in the afternoon
            // shows as 14:15.
            view.FindViewById<TextView>(Resource.Id.textViewDate).Text = article.Date.ToString("dd.MM.yyyy HH:mm");
            view.FindViewById<TextView>(Resource.Id.textViewAuthor).Text = article.Author;
            // The count is inserted as is, so 3 gives "3 Kommentare".
            view.FindViewById<TextView>(Resource.Id.textViewCommentCount).Text = string.Format("{0} Kommentare", article.NumComments);

            // Rows with a null or empty image URI start no image load.
            if (!string.IsNullOrEmpty(article.ImageUri))
            {
                _imageLoader.DisplayImageAsync(article.ImageUri, view.FindViewById<ImageView>(Resource.Id.imageViewArticle));
            }

            return view;
        }
    }
}

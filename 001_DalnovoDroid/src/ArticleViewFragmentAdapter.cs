/*
 * Feeds a ViewPager with article pages for one category. The page count and each page's article id
 * and title come from the cached articles held by the injected IWordPressArticles service, and a
 * fresh ArticleViewFragment is built for each page.
 */
using System;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Dalnovo.Droid.Services;

namespace Dalnovo.Droid
{
    public class ArticleViewFragmentAdapter : FragmentStatePagerAdapter
    {
        private readonly IWordPressArticles _articles;

        public string CategoryId { get; private set; }

        /// <summary>
        /// Pages are read from the article cache filed under the category id.
        /// </summary>
        public ArticleViewFragmentAdapter(String categoryId, FragmentManager fm, IWordPressArticles articles) : base(fm)
        {
            this._articles = articles;
            CategoryId = categoryId;
        }

		public override int Count 
		{
			// The cache is asked on every call, so the count follows the cache.
			get { return this._articles.GetCachedArticlesCount (CategoryId); }
	    }
			
		public override Android.Support.V4.App.Fragment GetItem (int position)
        {
            var article = this._articles.GetCachedArticle(CategoryId, position, true);
            return ArticleViewFragment.CreateInstance(article.Id, article.Title);
		}

	}
}

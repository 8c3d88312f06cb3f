using System;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Dalnovo.Droid.Services;

namespace Dalnovo.Droid
{
    public class ArticleViewFragmentAdapter : FragmentStatePagerAdapter
    {
        private readonly IWordPressArticles _articles;

        public string CategoryName { get; private set; }

        /// <summary>
        /// Pages are read from the article cache filed under the category name.
        /// </summary>
        public ArticleViewFragmentAdapter(String categoryName, FragmentManager fm, IWordPressArticles articles) : base(fm)
        {
            this._articles = articles;
            CategoryName = categoryName;
        }

		public override int Count 
		{
			get { return this._articles.GetCachedArticlesCount (CategoryName); }
	    }
			
		public override Android.Support.V4.App.Fragment GetItem (int position)
        {
            // Position is an index into the cache; the trailing true is passed straight to
            // GetCachedArticle.
            var article = this._articles.GetCachedArticle(CategoryName, position, true);
            return ArticleViewFragment.CreateInstance(article.Id, article.Title);
		}

	}
}

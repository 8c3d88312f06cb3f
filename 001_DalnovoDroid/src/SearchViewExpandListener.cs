/*
 * Lets the search action view open and close by returning true for both. On closing, it starts
 * ArticlesList.ResetFilterAsync without waiting for its task, so the collapse goes ahead at once.
 */
using Android.Support.V4.View;
using Android.Views;

namespace Dalnovo.Droid
{
    /// <summary>
    /// Closing the search shows the unfiltered list again.
    /// </summary>
    public class SearchViewExpandListener : Java.Lang.Object, MenuItemCompat.IOnActionExpandListener
    {
        private readonly ArticlesList _articlesList;

        public SearchViewExpandListener(ArticlesList articlesList)
        {
            _articlesList = articlesList;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            return true;
        }

        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            _articlesList.ResetFilterAsync();
            return true;
        }
    }
}

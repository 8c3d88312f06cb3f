/*
 * Fetches WordPress articles through IWordPress and caches each successfully loaded page in
 * memory, one list per category. A count request empties that category's list, and later range
 * requests append their pages to it, so fetching the count starts a fresh list. Every cache change
 * invokes the registered callback, and failed remote calls are reported to analytics and yield
 * null or 0.
 */
using System.Threading.Tasks;
using Dalnovo.Droid.Services;
using PririTor;
using PririTor.Model;
using System.Collections.Generic;
using Microsoft.Azure.Mobile.Analytics;



namespace Dalnovo.Droid.Services
{
	public interface IWordPressArticles
	{
		Task<IList<Article>> GetArticlesRangeAsync (int offset, string filter = null, string categoryId = null);
		Task<int> GetArticlesCountAsync (string filter = null, string categoryId = null);
		int GetCachedArticlesCount (string categoryId);
		Article GetArticleById (string categoryId, string articleId);
		Article GetCachedArticle (string categoryId, int index, bool indexReversed = true);
		int GetArticlePosition (string categoryId, string articleId, bool indexReversed = true);
		void RegisterDataSetChangedCallback (System.Action callback);
	}



	public class WordPressArticles : IWordPressArticles
	{
		readonly IWordPress _wordPress;
		/// <summary>
		/// Only one callback is kept; registering again replaces the earlier one.
		/// </summary>
		System.Action _dataSetChangedCallback;

		/// <summary>
		/// Keyed by category id, with a null category stored under the empty string; each list
		/// holds articles in the order their pages arrived.
		/// </summary>
		readonly Dictionary<string, List<Article>> _articles = new Dictionary<string, List<Article>> ();

		public WordPressArticles (IWordPress wordPress)
		{
			_wordPress = wordPress;
		}

		public async Task<IList<Article>> GetArticlesRangeAsync(int offset, string filter = null, string categoryId = null)
		{
			var result = await _wordPress.GetArticlesRangeAsync (offset, filter, categoryId);

			// A null result and a non-success status are treated alike: the failure is tracked and
			// null is returned with the cache unchanged.
			if ((result != null) && (result.Status == ResultCode.Success))
			{
				AddToCache (categoryId, result.Data);
				return result.Data;
			}
			else
			{
				Analytics.TrackEvent ("WordPressArticles.GetArticlesRangeAsync failed", new Dictionary<string, string> {
					{ "Offset", offset.ToString() },
					{ "CategoryId", categoryId },
					{ "Filter", filter }
				});

				return null;
			}
		}

		public async Task<int> GetArticlesCountAsync (string filter = null, string categoryId = null)
		{
			// Clearing before the request means the category's cached list is gone even when the
			// count call then fails.
			Clear (categoryId);

			var result = await _wordPress.GetArticlesCountAsync (filter, categoryId);

			if ((result != null) && (result.Status == ResultCode.Success))
			{
				return result.Data;
			}
			else
			{
				Analytics.TrackEvent ("WordPressArticles.GetArticlesCountAsync failed", new Dictionary<string, string> {
					{ "CategoryId", categoryId },
					{ "Filter", filter }
				});

				return 0;
			}
		}

		public int GetCachedArticlesCount (string categoryId)
		{
			if (_articles.ContainsKey (categoryId))
			{
				return _articles [categoryId].Count;
			}
			return 0;
		}

		public Article GetArticleById (string categoryId, string articleId)
		{
			if (!_articles.ContainsKey (categoryId))
			{
				return null;
			}

			for (int i = 0; i < _articles[categoryId].Count; i++)
			{
				if (_articles [categoryId] [i].Id == articleId)
				{
					return _articles [categoryId] [i];
				}
			}

			return null;
		}

		public Article GetCachedArticle (string categoryId, int index, bool indexReversed = true)
		{
			if (!_articles.ContainsKey (categoryId))
			{
				return null;
			}
			if (indexReversed)
			{
				// Reversed indexes count from the end: with 5 cached articles, index 0 maps to 4,
				// the most recently appended.
				index = (_articles [categoryId].Count - index) - 1;
			}
			return _articles [categoryId] [index];
		}

		public int GetArticlePosition (string categoryId, string articleId, bool indexReversed = true)
		{
			if (!_articles.ContainsKey (categoryId))
			{
				return 0;
			}
			// An id that is not found leaves position at 0, which the reversal below turns into
			// Count - 1.
			int position = 0;
			for (int i = 0; i < _articles[categoryId].Count; i++)
			{
				if (_articles [categoryId] [i].Id == articleId)
				{
					position = i;
					break;
				}
			}

			if (indexReversed)
			{
				position = (_articles [categoryId].Count - position) - 1;
			}

			return position;
		}

		public void RegisterDataSetChangedCallback (System.Action callback)
		{
			_dataSetChangedCallback = callback;
		}

		void AddToCache (string categoryId, IList<Article> articles)
		{
			// Null becomes the empty-string key so a request without a category still gets a cache
			// entry.
			categoryId = categoryId ?? string.Empty;
			if (!_articles.ContainsKey(categoryId))
			{
				_articles.Add (categoryId, new List<Article> ());
			}
			_articles [categoryId].AddRange (articles);

			// Fires after the append, so the callback sees the new count.
			_dataSetChangedCallback?.Invoke ();
		}

		void Clear(string categoryId)
		{
			categoryId = categoryId ?? string.Empty;
			if (_articles.ContainsKey(categoryId))
			{
				_articles.Remove (categoryId);
			}

			_dataSetChangedCallback?.Invoke ();
		}
	}
}

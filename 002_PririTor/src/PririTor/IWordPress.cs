/*
 * Backend operations the apps call: the whole article list as a VirtualizingCollection, one
 * article by id, article ranges from an offset with an optional filter and category, their count,
 * recent and per-article comments, categories, the imprint and FAQ pages as HTML, and sending a
 * comment. Every answer comes wrapped in a Result whose Status callers check, as
 * ArticleCommentsActivity does.
 */
using PririTor.Model;

using Galnevo.DataVirtualization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PririTor
{
    public interface IWordPress
    {
        Result<VirtualizingCollection<Article>> GetArticles();
        Task<Result<Article>> GetArticleAsync(string articleId);
        Task<Result<IList<Article>>> GetArticlesRangeAsync(int offset, string filter = null, string categoryId = null);
        Task<Result<int>> GetArticlesCountAsync(string filter = null, string categoryId = null);
        Task<Result<IList<Comment>>> GetRecentCommentsAsync();
        Task<Result<IList<Comment>>> GetArticleCommentsAsync(string articleId);
        Task<Result<IList<Category>>> GetCategoriesAsync();
        Task<Result<string>> GetImprintHtmlAsync();
        Task<Result<string>> GetFaqHtmlAsync();
        Task<Result<bool>> SendCommentAsync(string articleId, string commentText, string userName, string email, string password, string deviceName, DeviceType deviceType);
    }
}

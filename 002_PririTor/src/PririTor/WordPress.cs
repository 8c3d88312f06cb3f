/*
 * Turns each app request into a Result instead of an exception. Each method builds a fresh
 * provider or HttpClient from the configured site URI and app version, awaits it and wraps the
 * value with FromResult, while any exception goes through FromException to pick a status code.
 * Article listings use ArticlesProvider, comments CommentsProvider and categories
 * CategoriesProvider; imprint and FAQ HTML are fetched directly, and new comments are posted as an
 * XML-RPC call.
 */
using PririTor.Model;

using Galnevo.DataVirtualization;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Linq;

namespace PririTor
{
    public class WordPress : IWordPress
    {
        private readonly string _baseUri;
        private readonly string _appVersion;       

        public WordPress(WordPressConfiguration configuration)
        {
            _baseUri = configuration.SiteUri;
            _appVersion = configuration.AppVersion;
        }

        /// <summary>
        /// Hands an All-mode provider to AsyncVirtualizingCollection with 20, the same figure
        /// GetArticlesRangeAsync requests per range; no filter or category applies here.
        /// </summary>
        public Result<VirtualizingCollection<Article>> GetArticles()
        {
            try
            {                  
                var provider = new ArticlesProvider(_baseUri, _appVersion);
                return Result<VirtualizingCollection<Article>>.FromResult(new AsyncVirtualizingCollection<Article>(provider, 20));                             
                
            }
            catch (Exception e)
            {
                return Result<VirtualizingCollection<Article>>.FromException(e);
            }
        }

        /// <summary>
        /// Status is OK with null Data when the server returns no matching article, since
        /// FetchArticleAsync yields FirstOrDefault.
        /// </summary>
        public async Task<Result<Article>> GetArticleAsync(string articleId)
        {
            try
            {
                var provider = new ArticlesProvider(_baseUri, _appVersion);
                var article = await provider.FetchArticleAsync(articleId);
                return Result<Article>.FromResult(article);
            }
            catch (Exception e)
            {
                return Result<Article>.FromException(e);
            }
        }

        /// <summary>
        /// filter takes precedence over categoryId, so passing both searches and ignores the
        /// category. Use the same arguments as GetArticlesCountAsync so the pages and the count
        /// describe one listing.
        /// </summary>
        public async Task<Result<IList<Article>>> GetArticlesRangeAsync(int offset, string filter = null, string categoryId = null)
        {
            try
            {
                var provider = new ArticlesProvider(_baseUri, _appVersion, filter, categoryId);
                var collection = await provider.FetchRangeAsync(offset, 20);
                return Result<IList<Article>>.FromResult(collection);
            }
            catch (Exception e)
            {
                return Result<IList<Article>>.FromException(e);
            }
        }

        public async Task<Result<int>> GetArticlesCountAsync(string filter = null, string categoryId = null)
        {
            try
            {
                var provider = new ArticlesProvider(_baseUri, _appVersion, filter, categoryId);
                var count = await provider.FetchCountAsync();
                return Result<int>.FromResult(count);
            }
            catch (Exception e)
            {
                return Result<int>.FromException(e);
            }
        }

        public async Task<Result<IList<Comment>>> GetRecentCommentsAsync()
        {
            try
            {
                var provider = new CommentsProvider(_baseUri, _appVersion);
                var comments = await provider.DownloadRecentComments();
                return Result<IList<Comment>>.FromResult(comments);
            }
            catch (Exception e)
            {
                return Result<IList<Comment>>.FromException(e);
            }
        }

        public async Task<Result<IList<Comment>>> GetArticleCommentsAsync(string articleId)
        {
            try
            {
                var provider = new CommentsProvider(_baseUri, _appVersion);
                var comments = await provider.DownloadArticleComments(articleId);
                return Result<IList<Comment>>.FromResult(comments);
            }
            catch (Exception e)
            {
                return Result<IList<Comment>>.FromException(e);
            }
        }

        public async Task<Result<IList<Category>>> GetCategoriesAsync()
        {
            try
            {
                var provider = new CategoriesProvider(_baseUri, _appVersion);
                var categories = await provider.DownloadCategoriesAsync();
                return Result<IList<Category>>.FromResult(categories);

            }
            catch (Exception e)
            {
                return Result<IList<Category>>.FromException(e);
            }
        }

        /// <summary>
        /// An empty body gives EmpyResult rather than OK; otherwise tabs and line breaks are
        /// removed before returning, as in GetFaqHtmlAsync.
        /// </summary>
        public async Task<Result<string>> GetImprintHtmlAsync()
        {
            try
            {
                var requestUrl = string.Format("{0}/?galnevo-app=imp/appver/{1}", _baseUri, _appVersion);
                using var client = new HttpClient();
                var content = await client.GetStringAsync(requestUrl);
                if (String.IsNullOrEmpty(content))
                {
                    return Result<string>.FromResultCode(ResultCode.EmpyResult);
                }

                content = RemoveWhitespace(content);
                return Result<string>.FromResult(content);
            }
            catch (Exception e)
            {
                return Result<string>.FromException(e);
            }
        }

        public async Task<Result<string>> GetFaqHtmlAsync()
        {
            try
            {
                var requestUrl = string.Format("{0}/?galnevo-app=faq/appver/{1}", _baseUri, _appVersion);
                using var client = new HttpClient();
                var content = await client.GetStringAsync(requestUrl);
                if (String.IsNullOrEmpty(content))
                {
                    return Result<string>.FromResultCode(ResultCode.EmpyResult);
                }

                content = RemoveWhitespace(content);
                return Result<string>.FromResult(content);
            }
            catch (Exception e)
            {
                return Result<string>.FromException(e);
            }
        }

        /// <summary>
        /// Posts a galnevo.addComment XML-RPC call to xmlrpc.php under the site URI. Parameters are
        /// positional, so the server receives them in this order: article id, text, user name,
        /// email, password, device name, a fixed "0", then the DeviceType member name.
        /// </summary>
        public async Task<Result<bool>> SendCommentAsync(string articleId, string commentText, string userName, string email, string password, string deviceName, DeviceType deviceType)
        {
            try
            {
                var neededCommentParams = new List<string>();
                neededCommentParams.Add(articleId);
                neededCommentParams.Add(commentText);
                neededCommentParams.Add(userName);
                neededCommentParams.Add(email);
                neededCommentParams.Add(password);
                neededCommentParams.Add(deviceName);
                neededCommentParams.Add("0");
                neededCommentParams.Add(deviceType.ToString());

                // XElement escapes its text content, so characters such as "<" or "&" in a comment
                // are sent as entities and cannot break the XML.
                var doc = new XDocument(
                    new XElement("methodCall",
                        new XElement("methodName", "galnevo.addComment"),
                        new XElement("params",
                            from x in neededCommentParams
                            select new XElement("param",
                                new XElement("value", x)
                            )
                        )
                    )
                );
                
                using var client = new HttpClient();
                using var response = await client.PostAsync(new Uri(string.Format("{0}/xmlrpc.php", _baseUri)), new StringContent(doc.ToString()));
                // Any 2xx status counts as success and the response body is not read; other
                // statuses throw HttpRequestException, which FromException maps to UnkownError.
                response.EnsureSuccessStatusCode();
                return Result<bool>.FromResult(true);
            }
            catch (Exception e)
            {
                return Result<bool>.FromException(e);
            }
        }

        /// <summary>
        /// Strips only tab, LF and CR characters; spaces stay, so "&lt;p&gt;\r\n\tHi&lt;/p&gt;"
        /// becomes "&lt;p&gt;Hi&lt;/p&gt;".
        /// </summary>
        private string RemoveWhitespace(string input)
        {
            return input.Replace("\t", "").Replace("\n", "").Replace("\r", "");
        }
    }
}

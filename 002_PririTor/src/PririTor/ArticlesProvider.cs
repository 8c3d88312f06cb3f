/*
 * Builds request URIs for the site's article routes, downloads JSON with a fresh HttpClient per
 * call and turns it into Article objects or a post count. The constructor fixes one LoadMode, and
 * FetchCountAsync and FetchRangeAsync both branch on it, so a count and its pages describe the
 * same listing. ParseArticleFeed and ParseArticleCount both check the response's "success" flag
 * first and throw NoSuccessOnServerException with the server's message when it is false.
 * FetchArticleAsync reuses the feed parser with full text enabled and takes the first entry.
 */
using PririTor.Helpers;
using PririTor.Model;

using Galnevo.DataVirtualization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PririTor
{
    internal class ArticlesProvider : IItemsProvider<Article>
    {
        /// <summary>
        /// Set only by the constructor and only in Search mode; null in the other modes.
        /// </summary>
        internal string SearchTerm { get; private set; }      
        internal LoadMode Mode { get; private set; }
        private string _siteUrl;
        private string _appVersion;
        /// <summary>
        /// Set only in Category mode; in Search mode it stays null even when a category id was
        /// passed.
        /// </summary>
        private string _categoryId;

        internal enum LoadMode
        {
            All,
            Category,
            Search
        }

        /// <summary>
        /// Lists every article; SearchTerm and _categoryId stay null.
        /// </summary>
        internal ArticlesProvider(string siteUri, string appVersion)
        {
            _siteUrl = siteUri;            
            _appVersion = appVersion;
            Mode = LoadMode.All;
        }

        /// <summary>
        /// A non-blank search term wins over a category id, so passing both gives Search mode and
        /// the category is dropped. Blank or whitespace-only values count as absent: ("  ", "7")
        /// gives Category and (null, null) gives All.
        /// </summary>
        internal ArticlesProvider(string siteUri, string appVersion, string searchTerm, string categoryId)
        {
            _siteUrl = siteUri;
            _appVersion = appVersion;
            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                this.Mode = LoadMode.Search;
                this.SearchTerm = searchTerm;
            }
            else if(!string.IsNullOrWhiteSpace(categoryId))
            {
                this.Mode = LoadMode.Category;
                this._categoryId = categoryId;
            }
            else
            {
                Mode = LoadMode.All;    
            }
        }

        /// <summary>
        /// Asks the "alc" route for the number of posts in the current listing; the path mirrors
        /// FetchRangeAsync's "al" route with the same mode segments but no offset.
        /// </summary>
        public async Task<int> FetchCountAsync()
        {
            string uri = null;
            if (Mode == LoadMode.Category)
            {
                uri = string.Format("{0}/?galnevo-app=alc/cat-id/{1}/appver/{2}", _siteUrl, _categoryId, _appVersion);                
            }
            else if (Mode == LoadMode.Search)
            {
                // The search term is escaped, so characters like "/" or "&" can't change the request.
                uri = string.Format("{0}/?galnevo-app=alc/search/{1}/appver/{2}", _siteUrl, Uri.EscapeDataString(this.SearchTerm), _appVersion);                 
            }
            else
            {
                uri = string.Format("{0}/?galnevo-app=alc/appver/{1}", _siteUrl, _appVersion);
            }
           
            // GetStringAsync throws on a non-success HTTP status, so a failed request never
            // reaches the parser.
            using var httpClient = new HttpClient();
            var json = await httpClient.GetStringAsync(uri);
            return ParseArticleCount(json);
        }

        /// <summary>
        /// startIndex becomes the offset segment: startIndex 40 in Category mode with id 7 yields
        /// ".../al/cat-id/7/offset/40/appver/...".
        /// </summary>
        public async Task<IList<PririTor.Model.Article>> FetchRangeAsync(int startIndex, int count)
        {
            string uri = null;
            if (Mode == LoadMode.Category)
            {
                uri = string.Format("{0}/?galnevo-app=al/cat-id/{1}/offset/{2}/appver/{3}", _siteUrl, _categoryId, startIndex, _appVersion);
            }
            else if (Mode == LoadMode.Search)
            {
                uri = string.Format("{0}/?galnevo-app=al/search/{1}/offset/{2}/appver/{3}", _siteUrl, Uri.EscapeDataString(this.SearchTerm), startIndex, _appVersion);
            }
            else 
            {
                uri = string.Format("{0}/?galnevo-app=al/offset/{1}/appver/{2}", _siteUrl, startIndex, _appVersion);
            }             

            using var httpClient = new HttpClient();
            var json = await httpClient.GetStringAsync(uri);
            // Listing pages are parsed without the article body, so Description is left empty.
            return ParseArticleFeed(json, false);
        }

        /// <summary>
        /// Fetches one article with its full text; returns null when the server's data array is
        /// empty.
        /// </summary>
        public async Task<Article> FetchArticleAsync(string articleId)
        {
            var uri = string.Format("{0}/?galnevo-app=a/article-id/{1}/appver/{2}", _siteUrl, articleId, _appVersion);            

            using var httpClient = new HttpClient();
            var json = await httpClient.GetStringAsync(uri);
            var feed = ParseArticleFeed(json, true);
            return feed.FirstOrDefault();          
        }

        /// <summary>
        /// Shared by list and single-article requests; parseCompleteText decides whether "text" is
        /// read and wrapped for display or Description stays empty.
        /// </summary>
        private List<Article> ParseArticleFeed(string json, bool parseCompleteText)
        {
            var response = JsonConvert.DeserializeObject<JObject>(json);
            // A null deserialization result and a false "success" flag both end in
            // NoSuccessOnServerException; the message is empty when the server sent none.
            if (response == null || response["success"].Value<bool>() == false)
            {
                var message = string.Empty;                
                if (response != null && response["message"] != null)
                {
                    message = response["message"].Value<string>();
                }
                throw new NoSuccessOnServerException(message);
            }

            // Every item needs title, author, id, date and num_comments; category is optional and
            // becomes an empty string when the key is missing. The date must match "yyyy-MM-dd
            // HH:mm:ss" exactly under the invariant culture, or ParseExact throws a
            // FormatException.
            var feed = response["data"].Select(item => new Article
            {
                Title = item["title"].Value<string>(),
                Author = item["author"].Value<string>(),
                CategoryName = item.IfNullEmptyString("category"),
                Id = item["id"].Value<string>(),
                Date = DateTime.ParseExact(item["date"].Value<string>(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),               
                NumComments = item["num_comments"].Value<int>(),
                ImageUri = GetImageUri(item),
                Description = parseCompleteText ? WebBrowserHelper.WrapHtml(item["text"].Value<string>()) : string.Empty
            });
            // Select is lazy; ToList runs it here so any missing-field or date error throws inside
            // this call, not later when the caller enumerates.
            return feed.ToList();
        }

        /// <summary>
        /// Prefers "thumb" over "image". A value starting with "http" is returned unchanged;
        /// anything else is read as an XML fragment whose root must be an img element, and its src
        /// attribute is returned, so "&lt;img src='a.jpg'/&gt;" gives "a.jpg".
        /// </summary>
        private static string GetImageUri(JToken item)
        {
            try
            {
                if (item == null)
                {
                    return string.Empty;
                }

                var imageText = string.Empty;
                if (item["thumb"] != null)
                {
                    imageText = item["thumb"].Value<string>();
                }
                else if (item["image"] != null)
                {
                    imageText = item["image"].Value<string>();
                }
                else
                {
                    return string.Empty;
                }
                
                if (imageText.StartsWith("http"))
                {
                    return imageText;
                }

                // XDocument.Parse needs well-formed XML, so an unquoted attribute or an unclosed
                // img tag throws and ends in the catch below.
                var root = XDocument.Parse(imageText).Element("img");
                if (root != null)
                {
                    var srcAttribute = root.Attribute("src");
                    if (srcAttribute != null)
                    {
                        return srcAttribute.Value;
                    }
                }
                return string.Empty;
            }
            catch (Exception)
            {
                // Any failure, including a JSON null in the chosen key, yields an empty string, so
                // one bad image never fails the whole feed.
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads data.post_count after the same success check the feed parser uses.
        /// </summary>
        private static int ParseArticleCount(string json)
        {
            var response = JsonConvert.DeserializeObject<JObject>(json);
            if (response == null || response["success"].Value<bool>() == false)
            {
                string message = string.Empty;                
                if (response != null && response["message"] != null)
                {
                    message = response["message"].Value<string>();
                }
                throw new NoSuccessOnServerException(message);
            }

            return response["data"]["post_count"].Value<int>();
        }
    }
}

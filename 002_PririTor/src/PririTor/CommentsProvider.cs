/*
 * Fetches comments as JSON, either the site-wide recent list from the "rc" route or one article's
 * comments from the "ac" route, and maps both through one parser into Comment objects. Each
 * download uses its own HttpClient, and a response whose success flag is false throws
 * NoSuccessOnServerException.
 */
using PririTor.Model;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace PririTor
{
    internal class CommentsProvider
    {
        private string _siteUrl;
        private string _appVersion;

        internal CommentsProvider(string siteUri, string appVersion)
        {
            _siteUrl = siteUri;
            _appVersion = appVersion;
        }

        /// <summary>
        /// Takes no article filter; each returned comment carries its own PostId and ArticleTitle.
        /// </summary>
        internal async Task<IList<Comment>> DownloadRecentComments()
        {
            Uri requestUri = new Uri(string.Format("{0}/?galnevo-app=rc/appver/{1}", _siteUrl, _appVersion));

            using var client = new HttpClient();
            string json = await client.GetStringAsync(requestUri);

            return ParseCommentFeed(json);
        }

        internal async Task<IList<Comment>> DownloadArticleComments(string articleId)
        {
            Uri requestUri = new Uri(string.Format("{0}/?galnevo-app=ac/article-id/{1}/appver/{2}", _siteUrl, articleId, _appVersion));
            using var client = new HttpClient();
            string json = await client.GetStringAsync(requestUri);

            return ParseCommentFeed(json);            
        }

        private List<Comment> ParseCommentFeed(string json)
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

            // All eight fields are required, and author_id and id must convert to int. StripHtml
            // removes tags, decodes a fixed set of entities and trims the text. The date must
            // match "yyyy-MM-dd HH:mm:ss" under the invariant culture or a FormatException is
            // thrown.
            return response["data"].Select(
                item => new Comment        
                {
                    Author = item["author"].Value<string>(),
                    UserId = item["author_id"].Value<int>(),
                    Text = item["text"].Value<string>().StripHtml(),
                    Id = item["id"].Value<int>(),
                    Date = DateTime.ParseExact(item["date"].Value<string>(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    DeviceName = item["device_name"].Value<string>(),
                    PostId = item["post_id"].Value<string>(),
                    ArticleTitle = item["post_title"].Value<string>()
                }).ToList();
        }
    }
}

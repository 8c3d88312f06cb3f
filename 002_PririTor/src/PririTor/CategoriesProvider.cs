/*
 * Downloads the site's category list from the "c" route and maps each entry's id and name into
 * Category objects. A null or unsuccessful response is reported as NoSuccessOnServerException
 * carrying the server's message.
 */
using PririTor.Model;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace PririTor
{
    internal class CategoriesProvider
    {
        private const string URI_FORMAT = "{0}/? galnevo-app=c/appver/{1}";        

        private string _siteUrl;
        private string _appVersion;
        

        internal CategoriesProvider(string siteUri, string appVersion)
        {
            _siteUrl = siteUri;
            _appVersion = appVersion;
        }

        internal async Task<IList<Category>> DownloadCategoriesAsync()
        {
            // new Uri throws UriFormatException when the formatted string is not an absolute URI,
            // before any request is made.
            Uri requestUri = new Uri(string.Format(URI_FORMAT, _siteUrl, _appVersion));
            using var client = new HttpClient();
            string json = await client.GetStringAsync(requestUri);
            return ParseCategoriesFeed(json);
        }

        private IList<Category> ParseCategoriesFeed(string json)
        {
            var response = JsonConvert.DeserializeObject<JObject>(json);
            if (response == null || response["success"].Value<bool>() == false)
            {
                var message = string.Empty;                
                if (response != null && response["message"] != null)
                {
                    message = response["message"].Value<string>();
                }
                throw new NoSuccessOnServerException(message);
            }

            // Both id and name are required on every item; ToList forces the mapping so a bad
            // entry throws here rather than during later enumeration.
            return response["data"].Select(
                 item => new Category
                 {
                     Id = item["id"].Value<string>(),
                     Name = item["name"].Value<string>()
                 }).ToList();
        }
    }
   
}

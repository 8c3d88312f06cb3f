// Stand-in for the deals site and its app endpoints, which can't be had here: an HTTP server that
// computes every answer from site-data.json and the request, and also takes requests for
// http://www.shop.example sent to it as an HTTP proxy.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Site
{
    public class SiteServer
    {
        private const int PageSize = 20;
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;
        private readonly List<JObject> _comments;
        private readonly byte[] _image;

        public int Port { get; private set; }

        public SiteServer(int port)
        {
            Port = port;
            _data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "site-data.json")));
            _comments = _data["comments"].Cast<JObject>().ToList();
            _image = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "blank.png"));
            _listener.Prefixes.Add(string.Format("http://+:{0}/", port));
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Answer(context));
                }
            });
        }

        public void Stop()
        {
            _listener.Stop();
            _listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string host = request.Headers["Host"];
            // A proxy request carries the absolute URI; a direct one only the path.
            var uri = new Uri(new Uri("http://" + host), request.RawUrl);
            byte[] body;
            string contentType = "application/json; charset=utf-8";
            lock (_comments)
            {
                if (request.HttpMethod == "POST" && uri.AbsolutePath == "/xmlrpc.php")
                {
                    string xml = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                    body = Encoding.UTF8.GetBytes(AddComment(xml));
                    contentType = "text/xml; charset=utf-8";
                }
                else if (uri.AbsolutePath.StartsWith("/wp-content/uploads/") && uri.AbsolutePath.EndsWith(".png"))
                {
                    body = _image;
                    contentType = "image/png";
                }
                else
                {
                    string appPath = ReadQuery(uri.Query, "galnevo-app");
                    string html = appPath == null ? null : GetPage(appPath);
                    if (html != null)
                    {
                        contentType = "text/html; charset=utf-8";
                        body = Encoding.UTF8.GetBytes(html);
                    }
                    else
                    {
                        body = Encoding.UTF8.GetBytes(GetAnswer(appPath, "http://" + host).ToString(Newtonsoft.Json.Formatting.None));
                    }
                }
            }
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Reads a query parameter as PHP does: names lose their leading spaces.
        /// </summary>
        private static string ReadQuery(string query, string name)
        {
            foreach (var pair in query.TrimStart('?').Split('&'))
            {
                int equals = pair.IndexOf('=');
                // Only leading spaces are dropped from a name here. PHP also turns spaces and dots
                // inside a parameter name into underscores, so this lookup matches fewer spellings
                // than the PHP site does.
                if (equals > 0 && WebUtility.UrlDecode(pair.Substring(0, equals)).TrimStart(' ') == name)
                {
                    // This returns the first matching parameter. PHP keeps the last one when a
                    // name repeats, so for "a=1&a=2" this gives "1" where PHP gives "2".
                    return WebUtility.UrlDecode(pair.Substring(equals + 1));
                }
            }
            return null;
        }

        private string GetPage(string appPath)
        {
            string command = appPath.Split('/')[0];
            if (command == "imp")
            {
                return _data["imprint"].Value<string>();
            }
            if (command == "faq")
            {
                return _data["faq"].Value<string>();
            }
            return null;
        }

        private JObject GetAnswer(string appPath, string siteUrl)
        {
            if (appPath == null)
            {
                return Failure("Keine Anfrage.");
            }
            var segments = appPath.Split('/');
            var arguments = new Dictionary<string, string>();
            for (int i = 1; i + 1 < segments.Length; i += 2)
            {
                arguments[segments[i]] = segments[i + 1];
            }

            switch (segments[0])
            {
                case "al":
                    int offset;
                    int.TryParse(arguments.GetValueOrDefault("offset"), out offset);
                    return Success(new JArray(SelectArticles(arguments).Skip(offset).Take(PageSize).Select(a => ToItem(a, siteUrl, false))));
                case "alc":
                    return Success(new JObject(new JProperty("post_count", SelectArticles(arguments).Count())));
                case "a":
                    var article = FindArticle(arguments.GetValueOrDefault("article-id"));
                    return article == null ? Failure("Unbekannter Deal.") : Success(new JArray(ToItem(article, siteUrl, true)));
                case "c":
                    return Success(new JArray(_data["categories"].Select(c => new JObject(new JProperty("id", c["id"]), new JProperty("name", c["name"])))));
                case "rc":
                    return Success(new JArray(_comments.OrderByDescending(c => c["date"].Value<string>()).Take(PageSize).Select(ToComment)));
                case "ac":
                    var commented = FindArticle(arguments.GetValueOrDefault("article-id"));
                    if (commented == null)
                    {
                        return Failure("Unbekannter Deal.");
                    }
                    return Success(new JArray(CommentsOf(commented).OrderBy(c => c["date"].Value<string>()).Select(ToComment)));
                default:
                    return Failure("Unbekannte Anfrage.");
            }
        }

        private IEnumerable<JToken> SelectArticles(Dictionary<string, string> arguments)
        {
            IEnumerable<JToken> articles = _data["articles"];
            string search;
            string categoryId;
            if (arguments.TryGetValue("search", out search))
            {
                articles = articles.Where(a => a["title"].Value<string>().IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0
                    || a["text"].Value<string>().IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            else if (arguments.TryGetValue("cat-id", out categoryId))
            {
                articles = articles.Where(a => a["cat_id"].Value<string>() == categoryId);
            }
            return articles.OrderByDescending(a => a["date"].Value<string>());
        }

        private JToken FindArticle(string id)
        {
            return _data["articles"].FirstOrDefault(a => a["id"].Value<string>() == id);
        }

        private IEnumerable<JObject> CommentsOf(JToken article)
        {
            return _comments.Where(c => c["post_id"].Value<string>() == article["id"].Value<string>());
        }

        private JObject ToItem(JToken article, string siteUrl, bool withText)
        {
            string image = string.Format("{0}/wp-content/uploads/deal-{1}.png", siteUrl, article["id"]);
            var item = new JObject(
                new JProperty("id", article["id"]),
                new JProperty("title", article["title"]),
                new JProperty("author", article["author"]),
                new JProperty("category", article["category"]),
                new JProperty("date", article["date"]),
                new JProperty("num_comments", CommentsOf(article).Count()));
            if (article["image_form"].Value<string>() == "img")
            {
                item.Add("image", string.Format("<img src=\"{0}\"/>", image));
            }
            else
            {
                item.Add("thumb", image);
            }
            if (withText)
            {
                item.Add("text", article["text"].Value<string>().Replace("src=\"/", "src=\"" + siteUrl + "/"));
            }
            return item;
        }

        private JObject ToComment(JObject comment)
        {
            var item = (JObject)comment.DeepClone();
            item.Add("post_title", FindArticle(comment["post_id"].Value<string>())["title"]);
            return item;
        }

        /// <summary>
        /// galnevo.addComment takes article id, text, user name, e-mail, password, device name,
        /// "0" and device type, all as strings.
        /// </summary>
        private string AddComment(string xml)
        {
            try
            {
                var call = XDocument.Parse(xml).Root;
                var values = call.Descendants("param").Select(p => p.Element("value").Value).ToList();
                if (call.Element("methodName").Value != "galnevo.addComment" || values.Count != 8 || FindArticle(values[0]) == null)
                {
                    return Fault("Kommentar abgelehnt.");
                }
                int id = _comments.Max(c => c["id"].Value<int>()) + 1;
                _comments.Add(new JObject(
                    new JProperty("id", id),
                    new JProperty("post_id", values[0]),
                    new JProperty("author", values[2]),
                    new JProperty("author_id", 0),
                    new JProperty("text", values[1]),
                    new JProperty("date", DateTime.Now.ToString(DateFormat)),
                    new JProperty("device_name", values[5])));
                return new XElement("methodResponse", new XElement("params", new XElement("param",
                    new XElement("value", new XElement("int", id))))).ToString();
            }
            catch (Exception)
            {
                return Fault("Ungültige Anfrage.");
            }
        }

        private static string Fault(string message)
        {
            // The fault value here is a bare string. The XML-RPC specification requires the fault
            // value to be a struct with a faultCode int member and a faultString string member.
            return new XElement("methodResponse", new XElement("fault", new XElement("value", new XElement("string", message)))).ToString();
        }

        private static JObject Success(JToken data)
        {
            return new JObject(new JProperty("success", true), new JProperty("data", data));
        }

        private static JObject Failure(string message)
        {
            return new JObject(new JProperty("success", false), new JProperty("message", message));
        }
    }
}

/*
 * Calls the WordPress client against a local test site and checks paging, counts, category and
 * search filters, dates, HTML cleanup, comment posting, the virtualizing article collection, and
 * how failures map to result codes. xUnit builds a new instance for each test, so every test
 * starts its own site and Dispose stops it. A comment posted in one test therefore never reaches
 * another.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalnovo.Droid.Services;
using PririTor;
using PririTor.Model;
using Site;
using Xunit;

namespace Dalnovo.Tests
{
    public class WordPressTests : IDisposable
    {
        private readonly SiteServer _site = TestSite.Start();
        private readonly WordPress _wordPress;

        public WordPressTests()
        {
            _wordPress = Create(TestSite.Url(_site));
        }

        public void Dispose()
        {
            _site.Stop();
        }

        private static WordPress Create(string siteUri)
        {
            return new WordPress(new WordPressConfiguration { SiteUri = siteUri, AppVersion = "1.0" });
        }

        [Fact]
        public async Task PagesAndCountsFollowCategoryAndSearch()
        {
            // Offsets step by 20, and the site holds 48 deals, so offsets 0, 20 and 40 give 20, 20
            // and 8.
            var second = await _wordPress.GetArticlesRangeAsync(20);
            Assert.Equal(ResultCode.Success, second.Status);
            Assert.Equal(20, second.Data.Count);
            var all = (await _wordPress.GetArticlesRangeAsync(0)).Data.Concat(second.Data).Concat((await _wordPress.GetArticlesRangeAsync(40)).Data).ToList();
            Assert.Equal((await _wordPress.GetArticlesCountAsync()).Data, all.Count);
            // Joining the pages in offset order must already be newest first, so no page overlaps
            // or reorders another.
            Assert.Equal(all.OrderByDescending(a => a.Date).Select(a => a.Id), all.Select(a => a.Id));
            // Image URIs must be absolute and point at this run's site port.
            Assert.All(all, a => Assert.StartsWith("http://127.0.0.1:" + _site.Port + "/", a.ImageUri));

            var category = await _wordPress.GetArticlesRangeAsync(0, null, "5");
            // Category names arrive HTML-encoded, so the ampersand stays as &amp;.
            Assert.All(category.Data, a => Assert.Equal("Haus &amp; Garten", a.CategoryName));
            Assert.Equal(all.Count(a => a.CategoryName == "Haus &amp; Garten"), (await _wordPress.GetArticlesCountAsync(null, "5")).Data);

            // Search ignores case, since KAMERA finds a title containing Kamera and the count for
            // kamera is 1.
            var search = await _wordPress.GetArticlesRangeAsync(0, "KAMERA", "5");
            Assert.Single(search.Data);
            Assert.Contains("Kamera", search.Data[0].Title);
            Assert.Equal(1, (await _wordPress.GetArticlesCountAsync("kamera")).Data);
        }

        [Fact]
        public async Task AllArticlesAreCountedAndCachedWithoutACategory()
        {
            var articles = new WordPressArticles(_wordPress);
            Assert.Equal(48, await articles.GetArticlesCountAsync());
            Assert.Equal(20, (await articles.GetArticlesRangeAsync(0)).Count);
            // Only the one page fetched is cached, 20 of the 48 counted.
            Assert.Equal(20, articles.GetCachedArticlesCount(string.Empty));
        }

        [Fact]
        public async Task DatesReadTheSameInACultureWithAnotherCalendar()
        {
            var culture = CultureInfo.CurrentCulture;
            // th-TH uses the Thai Buddhist calendar by default, so dates must be parsed
            // independently of the current culture to come out as the Gregorian values below.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                Assert.Equal(new DateTime(2026, 11, 18, 23, 11, 0), (await _wordPress.GetArticlesRangeAsync(0)).Data[0].Date);
                Assert.Equal(new DateTime(2026, 11, 18, 8, 36, 0), (await _wordPress.GetRecentCommentsAsync()).Data[0].Date);
            }
            finally
            {
                // The culture is restored even on failure, so that later tests on this thread
                // don't run under the Thai calendar.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task ArticleComesWithWrappedText()
        {
            var article = await _wordPress.GetArticleAsync("110");
            // Single items report OK, while lists report Success, as these assertions expect.
            Assert.Equal(ResultCode.OK, article.Status);
            Assert.Equal("110", article.Data.Id);
            // The article text comes wrapped in a full UTF-8 HTML document, ready for a web view.
            Assert.StartsWith("<!DOCTYPE html>", article.Data.Description);
            Assert.Contains("charset=\"utf-8\"", article.Data.Description);
            Assert.Contains("<strong>Kaffeemaschine</strong>", article.Data.Description);
        }

        [Fact]
        public async Task CategoriesAreListed()
        {
            var categories = await _wordPress.GetCategoriesAsync();
            Assert.Equal(ResultCode.Success, categories.Status);
            Assert.Equal(new[] { "3", "5", "7", "9" }, categories.Data.Select(c => c.Id));
            Assert.Equal("Haus &amp; Garten", categories.Data[1].Name);
        }

        [Fact]
        public async Task CommentsOfAllAndOfOneArticle()
        {
            var recent = await _wordPress.GetRecentCommentsAsync();
            Assert.Equal(ResultCode.OK, recent.Status);
            Assert.Equal(recent.Data.OrderByDescending(c => c.Date).Select(c => c.Id), recent.Data.Select(c => c.Id));
            Assert.All(recent.Data, c => Assert.False(string.IsNullOrEmpty(c.ArticleTitle)));

            var comments = await _wordPress.GetArticleCommentsAsync("110");
            Assert.NotEmpty(comments.Data);
            Assert.All(comments.Data, c => Assert.Equal("110", c.PostId));
            Assert.Equal(comments.Data.Count, (await _wordPress.GetArticleAsync("110")).Data.NumComments);
            // Comment text must have its tags removed and its entities decoded.
            Assert.DoesNotContain(comments.Data, c => c.Text.Contains("<") || c.Text.Contains("&amp;"));
        }

        [Fact]
        public async Task ImprintAndFaqLoseLineBreaksAndTabs()
        {
            var imprint = await _wordPress.GetImprintHtmlAsync();
            var faq = await _wordPress.GetFaqHtmlAsync();
            Assert.Equal(ResultCode.OK, imprint.Status);
            Assert.StartsWith("<h1>Impressum</h1><p>", imprint.Data);
            // Tabs and line breaks are removed, so the headings follow each other with nothing
            // between them.
            Assert.DoesNotContain("\t", imprint.Data);
            Assert.StartsWith("<h1>Häufige Fragen</h1><h2>", faq.Data);
        }

        [Fact]
        public async Task SentCommentStandsAmongTheArticlesComments()
        {
            // Article 111 starts without comments on the fresh site, so exactly one comment must
            // be found afterwards.
            var sent = await _wordPress.SendCommentAsync("111", "Guter Deal!", "Tester", "t@example.com", "", "Pixel", DeviceType.Android);
            Assert.Equal(ResultCode.OK, sent.Status);

            var comments = await _wordPress.GetArticleCommentsAsync("111");
            var comment = Assert.Single(comments.Data);
            Assert.Equal("Guter Deal!", comment.Text);
            Assert.Equal("Tester", comment.Author);
            Assert.Equal("Pixel", comment.DeviceName);
            Assert.Equal(1, (await _wordPress.GetArticleAsync("111")).Data.NumComments);
            Assert.Contains((await _wordPress.GetRecentCommentsAsync()).Data, c => c.Id == comment.Id);
        }

        [Fact]
        public async Task ReadingTheCollectionLoadsPagesAndCount()
        {
            // The cast reaches the concrete collection, so the test can subscribe to its change
            // events and try Add on it.
            var collection = (Galnevo.DataVirtualization.AsyncVirtualizingCollection<Article>)_wordPress.GetArticles().Data;
            var added = new List<int>();
            var reset = new SemaphoreSlim(0);
            var pageLoaded = new SemaphoreSlim(0);
            collection.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    reset.Release();
                }
                else
                {
                    added.Add(e.NewStartingIndex);
                    // A release happens after every 20 adds or at index 47, the last of the 48
                    // deals, so a short last page still signals.
                    if (added.Count % 20 == 0 || e.NewStartingIndex == 47)
                    {
                        pageLoaded.Release();
                    }
                }
            };

            // The count starts at 0 and arrives later, announced by a Reset event.
            Assert.Equal(0, collection.Count);
            Assert.True(await reset.WaitAsync(5000));
            Assert.Equal(48, collection.Count);

            // Reading an unloaded index returns a placeholder with no Id and starts loading its
            // page: index 45 lies in the page at offset 40, which holds 8 deals.
            Assert.Null(collection[45].Id);
            Assert.True(await pageLoaded.WaitAsync(5000));
            Assert.Equal(Enumerable.Range(40, 8), added);
            Assert.Equal("101", collection[47].Id);
            // The collection is read-only to callers.
            Assert.Throws<NotSupportedException>(() => collection.Add(new Article()));
        }

        [Fact]
        public async Task FailuresBecomeResultCodes()
        {
            // An unknown article id makes the site answer with an error, which maps to
            // ServerError.
            Assert.Equal(ResultCode.ServerError, (await _wordPress.GetArticleAsync("999")).Status);
            // The site's image, not JSON, stands in for a broken answer.
            var brokenAnswer = Create(TestSite.Url(_site) + "/wp-content/uploads/deal.png?");
            Assert.Equal(ResultCode.ParseError, (await brokenAnswer.GetCategoriesAsync()).Status);
            // A free port has nothing listening, so the connection fails outright and maps to
            // UnkownError.
            var nothingListens = Create("http://127.0.0.1:" + TestSite.FreePort());
            Assert.Equal(ResultCode.UnkownError, (await nothingListens.GetRecentCommentsAsync()).Status);
        }
    }
}

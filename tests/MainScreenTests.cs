/*
 * Drives the main screen through host commands and checks its rendered text. It covers the first
 * deal list and, after a swipe, the comment list, then paging by scrolling and search filtering
 * with its reset. It ends with the error shown while the site is down and a reload once it is up.
 */
using Xunit;

namespace Dalnovo.Tests
{
    public class MainScreenTests : AppTest
    {
        [Fact]
        public void ShowsTheFirstDealsAndTheRecentComments()
        {
            var screen = StartApp();
            Assert.Contains("== MainActivity: Sparportal.example", screen);
            Assert.Contains("[0] Bild 200x150 | Strandurlaub für 68,99 € bei Reiseprofi | 18.11.2026 23:11 | Jonas | 0 Kommentare", screen);
            Assert.Contains("[9] Bild 200x150 | Schal", screen);
            Assert.Contains("[5] Impressum", screen);
            Assert.Contains("menu_app_info: Anwendungsversion 1.0", screen);

            // Page 1 of mainPager holds the recent comments, each line giving deal, user, time and
            // text.
            screen = Host.Run("swipe mainPager 1");
            Assert.Contains("[0] Mixer für 54,99 € bei Heimwerk | Sparfuchs | 18.11.2026 08:36 | Gibt es das auch in Schwarz?", screen);
        }

        [Fact]
        public void ScrollingToTheEndLoadsTheNextPagesThenStops()
        {
            StartApp();
            var screen = Host.Run("scroll articleListView");
            // Items 0 to 47 mean 48 deals arrived over the loaded pages. No item 48 and no loading
            // text show the list stopped asking for more.
            Assert.Contains("[47] Bild 200x150 | Kopfhörer für 9,99 €", screen);
            Assert.DoesNotContain("[48]", screen);
            Assert.DoesNotContain("Weitere Deals werden geladen", screen);
        }

        [Fact]
        public void SearchFiltersAndClosingItShowsAllAgain()
        {
            StartApp();
            Assert.Contains("[1] Bild 200x150 | Mütze", Host.Run("search ab"));
            // A short query still keeps Mütze at index 1, while Kamera narrows the list to a
            // single entry.
            var screen = Host.Run("search Kamera");
            Assert.Contains("[0] Bild 200x150 | Kamera für", screen);
            Assert.DoesNotContain("[1] Bild", screen);
            Assert.Contains("[1] Bild 200x150 | Mütze", Host.Run("search-close"));
        }

        [Fact]
        public void WithoutTheSiteTheErrorShowsAndPullToRefreshReloads()
        {
            var screen = StartApp(withSite: false);
            Assert.Contains("textViewErrorMessage: Die aktuellen Deals können gerade nicht geladen werden.", screen);
            Assert.DoesNotContain("Absturz", screen);

            // The site opens on the SitePort the running host already uses, so a refresh is enough
            // and no restart is needed.
            StartSite();
            Assert.Contains("[0] Bild 200x150 | Strandurlaub", Host.Run("refresh Refresher"));
        }
    }
}

/*
 * Drives the app through Host.Run and checks the screen text it returns for the article view: its
 * title, body, comment count, swipe hint, share and browser intents, and back navigation. Tapping
 * from the main list and tapping a recent comment lead to different back stacks. A theory feeds
 * stored preference values into the counter that decides when the swipe hint appears.
 */
using System.Collections.Generic;
using Xunit;

namespace Dalnovo.Tests
{
    public class ArticleViewTests : AppTest
    {
        [Fact]
        public void TappedDealOpensWithItsTextCountMenuAndComments()
        {
            StartApp();
            // Row 2 of the main list is the Mixer deal; the pager's index for it is 17, as the
            // later swipe back shows.
            var screen = Host.Run("tap articleListView 2");
            Assert.Contains("== ArticleViewActivity: Deal", screen);
            Assert.Contains("textViewArticleTitle: Mixer für 54,99 € bei Heimwerk", screen);
            Assert.Contains("webView: Heute gibt es Mixer für nur 54,99 €.", screen);
            Assert.Contains("Mit dem Code #MIXER10 sparst du weitere 10%.", screen);
            Assert.Contains("action_comments_count: 4", screen);
            Assert.Contains("-- Toast: Wische nach links und rechts um zwischen den Deals wechseln.", screen);

            // Pager index 19 is the beach holiday deal, which has no comments, so the counter
            // reads 0.
            screen = Host.Run("swipe articleViewPager 19");
            Assert.Contains("textViewArticleTitle: Strandurlaub", screen);
            Assert.Contains("action_comments_count: 0", screen);

            Assert.Contains("-- Intent: android.intent.action.VIEW http://www.shop.example/?p=148", Host.Run("menu action_external_view"));
            Assert.Contains("-- Intent: Auswahl \"Deal mitteilen\": android.intent.action.SEND text/plain android.intent.extra.SUBJECT=Strandurlaub für 68,99 € bei Reiseprofi android.intent.extra.TEXT=http://www.shop.example/?p=148", Host.Run("menu action_share"));

            // Going back to index 17 brings the Mixer deal up again, so the comments menu opens
            // its thread.
            Host.Run("swipe articleViewPager 17");
            screen = Host.Run("menu action_comments_count");
            Assert.Contains("== ArticleCommentsActivity: Mixer für 54,99 € bei Heimwerk", screen);
            Assert.Contains("[3] Sparfuchs | 18.11.2026 08:36 | Gibt es das auch in Schwarz?", screen);

            Assert.Contains("== ArticleViewActivity", Host.Run("back"));
            Assert.Contains("== MainActivity", Host.Run("back"));
        }

        [Fact]
        public void RecentCommentOpensItsThreadAboveTheArticleAndTheMainScreen()
        {
            StartApp();
            // Page 1 of the main pager lists recent comments rather than deals.
            Host.Run("swipe mainPager 1");
            var screen = Host.Run("tap articleListView 4");
            Assert.Contains("== ArticleCommentsActivity: Hemd für 33,99 € bei Modehaus", screen);
            // The test expects the tapped comment's row in the opened thread to carry a leading >.
            Assert.Contains(">[2] Mia | 17.11.2026 04:10 | Leider schon ausverkauft.", screen);

            // The article screen sits below the thread in the back stack even though only the
            // comment was tapped.
            screen = Host.Run("back");
            Assert.Contains("== ArticleViewActivity", screen);
            Assert.Contains("textViewArticleTitle: Hemd für 33,99 €", screen);
            Assert.Contains("== MainActivity", Host.Run("back"));
        }

        [Theory]
        [InlineData(0, true, 1)]
        [InlineData(1, false, 2)]
        [InlineData(9, false, 0)]
        public void SwipeHintShowsOnEveryTenthOpening(int storedCounter, bool shown, int nextCounter)
        {
            WritePreferences(new Dictionary<string, object> { { "SwipeToastCounter", storedCounter } });
            StartApp();
            Assert.Equal(shown, Host.Run("tap articleListView 0").Contains("Toast: Wische"));
            // The cast unboxes, so the counter must come back from the preferences as a long even
            // though an int was written.
            Assert.Equal(nextCounter, (long)ReadPreferences()["SwipeToastCounter"]);
        }
    }
}

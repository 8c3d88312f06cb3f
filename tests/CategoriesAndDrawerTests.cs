/*
 * Checks the category browser and the side drawer by running commands through Host and reading the
 * screen text. Categories filter the deal list and load further rows on scroll, and menu home
 * walks back up one screen at a time. The drawer's FAQ and imprint pages come from the test site,
 * with fallback error messages once it stops, and its rating, sharing and contact entries only
 * emit intents for other apps.
 */
using Xunit;

namespace Dalnovo.Tests
{
    public class CategoriesAndDrawerTests : AppTest
    {
        [Fact]
        public void CategoryShowsOnlyItsDealsPageByPage()
        {
            StartApp();
            var screen = Host.Run("menu action_category");
            Assert.Contains("== CategoriesActivity: Kategorien", screen);
            Assert.Contains("[1] Haus & Garten", screen);

            // Row 1 of the category list is Haus & Garten.
            screen = Host.Run("tap listViewCategories 1");
            Assert.Contains("== CategoryViewActivity: Haus & Garten", screen);
            Assert.Contains("[0] Bild 200x150 | Mixer", screen);
            // A deal from another category must not appear in the filtered list.
            Assert.DoesNotContain("Strandurlaub", screen);
            // Row 11 shows up only after scrolling, which loads and shows rows beyond the first
            // screen.
            Assert.Contains("[11] Bild 200x150 | Rasenmäher", Host.Run("scroll articleListView"));

            // Row 9 is still on the first screen, so tapping it opens that deal directly.
            Assert.Contains("textViewArticleTitle: Kaffeemaschine", Host.Run("tap articleListView 9"));
            Host.Run("back");
            // Each home press goes up one level, from the category's deals to the category list
            // and then to the main screen.
            Assert.Contains("== CategoriesActivity", Host.Run("menu home"));
            Assert.Contains("== MainActivity", Host.Run("menu home"));
        }

        [Fact]
        public void FaqAndImprintShowTheSitesPagesOrTheirErrors()
        {
            StartApp();
            var screen = Host.Run("tap left_drawer 1");
            Assert.Contains("== HtmlViewActivity: FAQ", screen);
            Assert.Contains("webView: Häufige Fragen Wie finde ich Deals?", screen);
            Assert.Contains("Wo gebe ich einen Gutscheincode wie #SPAR10 ein? Im Warenkorb des Shops.", screen);
            Host.Run("back");
            Assert.Contains("webView: Impressum Sparportal.example GmbHMusterstraße 1", Host.Run("tap left_drawer 5"));
            Host.Run("back");

            // Stopping the site mid-test makes the following page loads fail, so the error texts
            // must appear in place of the pages.
            Site.Stop();
            Site = null;
            Assert.Contains("textViewErrorMessage: Die FAQ können gerade nicht geladen werden.", Host.Run("tap left_drawer 1"));
            Host.Run("back");
            Assert.Contains("textViewErrorMessage: Das Impressum kann gerade nicht geladen werden.", Host.Run("tap left_drawer 5"));
        }

        [Fact]
        public void RatingSharingAndContactGoToOtherApps()
        {
            StartApp();
            Assert.Contains("-- Intent: android.intent.action.VIEW http://play.google.com/store/apps/details?id=dalnovo.droid", Host.Run("tap left_drawer 2"));
            var screen = Host.Run("tap left_drawer 3");
            Assert.Contains("-- Intent: Auswahl \"Sparportal.example weiterempfehlen\": android.intent.action.SEND text/plain android.intent.extra.SUBJECT=Schau dir mal die Sparportal.example App an!", screen);
            Assert.Contains("http://play.google.com/store/apps/details?id=dalnovo.droid", screen);
            // Spaces in the mail subject arrive encoded as %20, and the subject carries the app
            // version 1.0.
            Assert.Contains("-- Intent: Auswahl \"E-Mail an Sparportal.example senden\": android.intent.action.SENDTO mailto:mail@sparportal.example?subject=Kontaktaufnahme%20aus%20der%20Sparportal.example%20Android%20App%201.0&body=", Host.Run("tap left_drawer 4"));
        }
    }
}

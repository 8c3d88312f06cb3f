/*
 * Shows the imprint or the FAQ page as HTML fetched through IWordPress. OnCreate decides which of
 * the two from an intent extra and uses that choice for the toolbar title and progress text.
 * OnResume then fetches the matching page, loads it into the WebView and switches between
 * progress, page and error message.
 */
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.Views;

using PririTor;
using Dalnovo.Droid.Helpers;
using Dalnovo.Droid.Services;

namespace Dalnovo.Droid
{
    [Activity(Label = "ImprintActivity")]
    public class HtmlViewActivity : Android.Support.V7.App.AppCompatActivity
    {
        private WebView _webView;
        private ViewGroup _progressLayout;
        /// <summary>
        /// Set once in OnCreate and read by OnResume for the fetch and the messages.
        /// </summary>
        private HtmlViewActivityType _htmlViewType;
        private ViewGroup _layoutErrorMessage;
        private TextView _textViewErrorMessage;
        private IWordPress _wordPress;


        public enum HtmlViewActivityType
        {
            Imprint,
            FAQ
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _wordPress = App.Container.Resolve<IWordPress>();
            _htmlViewType = this.GetHtmlViewType();

            SetContentView(Resource.Layout.activity_html_view);
            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            // Any value other than Imprint is treated as FAQ here and in the messages below.
            SupportActionBar.Title = _htmlViewType == HtmlViewActivityType.Imprint ? "Impressum" : "FAQ";            
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            // Layout
            TextView textViewProgress = FindViewById<TextView>(Resource.Id.textViewProgress);
            textViewProgress.Text = _htmlViewType == HtmlViewActivityType.Imprint ? "Lade Impressum..." : "Lade FAQ...";
            _webView = FindViewById<WebView>(Resource.Id.webView);
            _webView.Settings.JavaScriptEnabled = false;

            _progressLayout = FindViewById<LinearLayout>(Resource.Id.progressLayout);
            _progressLayout.Visibility = ViewStates.Gone;

            // Both overlays start hidden; OnResume shows progress and then either the page or this
            // error.
            _layoutErrorMessage = FindViewById<LinearLayout>(Resource.Id.layoutErrorMessage);
            _layoutErrorMessage.Visibility = ViewStates.Gone;
            _textViewErrorMessage = FindViewById<TextView>(Resource.Id.textViewErrorMessage);
        }

        private HtmlViewActivityType GetHtmlViewType()
        {
            string htmlViewType = Intent.GetStringExtra(IntentExtraKey.HtmlViewActivityType.ToString());
            // Enum.Parse is case-sensitive and throws for a missing or unknown extra. "FAQ"
            // parses, while "faq" or a null extra raises an exception in OnCreate.
            return (HtmlViewActivityType)System.Enum.Parse(typeof(HtmlViewActivityType), htmlViewType);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Runs on every resume, so the page is fetched again each time the activity returns to the
        /// foreground.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            _progressLayout.Visibility = ViewStates.Visible;


            Result<string> result = null;
            if (_htmlViewType == HtmlViewActivityType.Imprint)
            {
                result = await _wordPress.GetImprintHtmlAsync();
            } else
            {
                result = await _wordPress.GetFaqHtmlAsync();   
            }

            // A null result and any status other than OK both lead to the error message.
            if (result != null && result.Status == ResultCode.OK)
            {
                string htmlContent = result.Data;
                // The charset is given explicitly so that umlauts in the German pages are decoded as
                // UTF-8; unlike LoadData, LoadDataWithBaseURL doesn't read "%" and "#" as URL escapes.
                _webView.LoadDataWithBaseURL(null, htmlContent, "text/html", "utf-8", null);
                // Progress is hidden as soon as the load call returns, while the WebView may still
                // be rendering.
                _progressLayout.Visibility = ViewStates.Gone;
                _layoutErrorMessage.Visibility = ViewStates.Gone;
            }
            else
            {
                _progressLayout.Visibility = ViewStates.Gone;
                _layoutErrorMessage.Visibility = ViewStates.Visible;

                _textViewErrorMessage.Text = _htmlViewType == HtmlViewActivityType.Imprint ?
                    "Das Impressum kann gerade nicht geladen werden.\nVersuche es später noch einmal." : 
                    "Die FAQ können gerade nicht geladen werden.\nVersuche es später noch einmal.";
            }
        }

    }
}

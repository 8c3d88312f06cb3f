/*
 * Shows one article's comments in a list and, when a comment id came with the intent, scrolls to
 * that comment. OnCreate reads the article id, the comment id and the title from the intent
 * extras, and it hides the progress and error layouts. The first OnResume then shows progress,
 * awaits LoadComments and hides progress again. LoadComments fills the list through
 * CommentsAdapter on success; otherwise it shows a fixed German error text.
 */
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using PririTor;
using Dalnovo.Droid.Helpers;

namespace Dalnovo.Droid
{
    /// <summary>
    /// Activity listing an article's comments, opened with the article's id and title and, from
    /// the recent comments, the id of the comment to select.
    /// </summary>
    [Activity(Label = "ArticleCommentsActivity")]
    public class ArticleCommentsActivity : AppCompatActivity
    {
        private ListView _listViewComments;
        private ViewGroup _progressLayout;
        private ViewGroup _layoutErrorMessage;
        private TextView _textViewErrorMessage;
        private string _articleId;
        private int _commentId;
        /// <summary>
        /// Set once the first load has finished, whether it succeeded or failed, so later resumes
        /// neither reload nor retry.
        /// </summary>
        private bool _initialized;
        private IWordPress _wordPress;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _wordPress = App.Container.Resolve<IWordPress>();
            SetContentView(Resource.Layout.ArticleCommentsActivity);

            _articleId = Intent.GetStringExtra(IntentExtraKey.ArticleCommentsActivityArticleId.ToString());
            // -1 when the extra is absent; LoadComments then selects a row only if some comment
            // has that id.
            _commentId = Intent.GetIntExtra(IntentExtraKey.ArticleCommentsActivityCommentId.ToString(), -1);
            string articleTitle = Intent.GetStringExtra(IntentExtraKey.ArticleCommentsActivityArticleTitle.ToString());

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            // TitleFormatted gets the formatted text that FromHtml makes of the title, not the raw
            // string.
            SupportActionBar.TitleFormatted = articleTitle.FromHtml();
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            _listViewComments = FindViewById<ListView>(Resource.Id.listViewComments);
            _progressLayout = FindViewById<LinearLayout>(Resource.Id.progressLayout);
            _progressLayout.Visibility = ViewStates.Gone;
            _layoutErrorMessage = FindViewById<LinearLayout>(Resource.Id.layoutErrorMessage);
            _layoutErrorMessage.Visibility = ViewStates.Gone;
            _textViewErrorMessage = FindViewById<TextView>(Resource.Id.textViewErrorMessage);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // The up button just closes this activity and returns to whatever lies beneath it
                // in the back stack.
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override async void OnResume()
        {
            base.OnResume();
            if (!_initialized)
            {
                _progressLayout.Visibility = ViewStates.Visible;
                // The progress layout stays visible while the request is awaited. It is hidden
                // again whether the load filled the list or showed the error.
                await LoadComments();
                _progressLayout.Visibility = ViewStates.Gone;
                _initialized = true;
            }
        }

        private async System.Threading.Tasks.Task LoadComments()
        {
            var result = await _wordPress.GetArticleCommentsAsync(_articleId);
            // Success equals ResultCode.OK, so either status counts. A null result and every other
            // status show the error message instead.
            if (result != null && result.Status == ResultCode.Success)
            {
                _listViewComments.Adapter = new CommentsAdapter(this, result.Data, false);
                // The id search runs on a list copy of the data. For instance, ids 5, 9 and 12
                // with _commentId 9 give position 1, which SetSelection scrolls to; no match gives
                // -1 and leaves the position as it is.
                int selectedPosition = result.Data.ToList().FindIndex(comment => comment.Id == _commentId);
                if (selectedPosition >= 0)
                {
                    _listViewComments.SetSelection(selectedPosition);
                }
            }
            else
            {
                _layoutErrorMessage.Visibility = ViewStates.Visible;
                _textViewErrorMessage.Text = "Die Kommentare können gerade nicht geladen werden.\nVersuche es später noch einmal.";
            }
        }
    }
}

/*
 * Binds a given list of comments to rows of author, date and text, with the article title only
 * when the constructor flag asks for it. The list reference is kept as passed, and Count, the
 * indexer and GetView read it directly.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Dalnovo.Droid.Helpers;
using PririTor.Model;

namespace Dalnovo.Droid
{
    /// <summary>
    /// One row a comment: author, date and text, and the article's title where asked for.
    /// </summary>
    public class CommentsAdapter : BaseAdapter<Comment>
    {
        private readonly Activity _activity;
        private readonly IList<Comment> _comments;
        private readonly bool _showArticleTitles;

        public CommentsAdapter(Activity activity, IList<Comment> comments, bool showArticleTitles)
        {
            _activity = activity;
            _comments = comments;
            _showArticleTitles = showArticleTitles;
        }

        public override int Count
        {
            get { return _comments.Count; }
        }

        public override Comment this[int position]
        {
            get { return _comments[position]; }
        }

        public override long GetItemId(int position)
        {
            // Uses the comment's own id, so ids stay with their comments wherever they sit in the
            // list.
            return _comments[position].Id;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.CommentRow, parent, false);
            var comment = _comments[position];

            var textViewArticleTitle = view.FindViewById<TextView>(Resource.Id.textViewCommentArticleTitle);
            // Visibility is set on every bind so that a recycled row's title matches this
            // adapter's flag. Gone also takes the title's space out of the layout.
            textViewArticleTitle.Visibility = _showArticleTitles ? ViewStates.Visible : ViewStates.Gone;
            if (_showArticleTitles)
            {
                // The title is set only when it is shown. With the flag false, as
                // ArticleCommentsActivity passes it, comment.ArticleTitle is never read.
                textViewArticleTitle.SetText(comment.ArticleTitle.FromHtml(), TextView.BufferType.Spannable);
            }
            view.FindViewById<TextView>(Resource.Id.textViewCommentAuthor).Text = comment.Author;
            view.FindViewById<TextView>(Resource.Id.textViewCommentDate).Text = comment.Date.ToString("dd.MM.yyyy HH:mm");
            view.FindViewById<TextView>(Resource.Id.textViewCommentText).Text = comment.Text;

            return view;
        }
    }
}

namespace Dalnovo.Droid
{
    /// <summary>
    /// Members are grouped by the activity that reads them; sender and receiver must use the same
    /// member.
    /// </summary>
    enum IntentExtraKey
    {
        // Extra keys for HtmlViewActivity
        HtmlViewActivityType,

        // ArticleViewActivity extra keys
        ArticleViewActivityArticleId,
        ArticleViewActivityArticleTitle,
        ArticleViewActivityCategoryId,

        // ArticleCommentsActivity extra keys
        ArticleCommentsActivityArticleId,
        ArticleCommentsActivityArticleTitle,
        ArticleCommentsActivityCommentId,

        // WriteCommentActivity extra keys
        WriteCommentActivityArticleId,
        WriteCommentActivityArticleTitle,

        // CategoryViewActivity
        CategoryViewActivityCategoryId,
        CategoryViewActivityCategoryName
    }
}

namespace PririTor.Helpers
{
    public static class WebBrowserHelper
    {
        /// <summary>
        /// Wraps an article's HTML text in a whole UTF-8 page whose images fit the width.
        /// </summary>
        public static string WrapHtml(string html)
        {
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"/>" +
                "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"/>" +
                "<style>img { max-width: 100%; height: auto; }</style></head><body>" + html + "</body></html>";
        }
    }
}

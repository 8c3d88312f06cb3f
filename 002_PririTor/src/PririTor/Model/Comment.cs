/*
 * Plain data of one comment. Its int Id serves as the list row id and is matched against the
 * comment id an intent carries.
 */
using System;

namespace PririTor.Model
{
    public class Comment
    {
        public int Id { get; set; }
        public string PostId { get; set; }
        public string ArticleTitle { get; set; }
        public string Author { get; set; }
        public int UserId { get; set; }
        public string Text { get; set; }
        public DateTime Date { get; set; }
        public string DeviceName { get; set; }
    }
}

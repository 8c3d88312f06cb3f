/*
 * Plain data of one article as the lists show it. ArticlesAdapter renders Title through FromHtml
 * and loads ImageUri only when it is not empty.
 */
using System;

namespace PririTor.Model
{
    public class Article
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public string CategoryName { get; set; }
        public DateTime Date { get; set; }
        public int NumComments { get; set; }
        public string ImageUri { get; set; }
        public string Description { get; set; }
    }
}

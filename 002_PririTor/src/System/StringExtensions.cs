using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System
{
    internal static class StringExtensions
    {
        private static Dictionary<string, string> characterReplacements;

        /// <summary>
        /// The table is built once per AppDomain; StripHtml only ever reads it.
        /// </summary>
        static StringExtensions()
        {
            var replacements = new Dictionary<string, string>();
            replacements.Add("&#8230;", "...");
            replacements.Add("&#8211;", "-");
            replacements.Add("&#8212;", "-");
            replacements.Add("&#215;", "x");
            replacements.Add("&#8243;", "\"");
            replacements.Add("&#8220;", "\"");
            replacements.Add("&#8221;", "\"");
            replacements.Add("&#8216;", "'");
            replacements.Add("&#8217;", "'");
            replacements.Add("&lt;", "<");
            replacements.Add("&gt;", ">");
            replacements.Add("&amp;", "&");
            characterReplacements = replacements;
        }

        public static string StripHtml(this string html)
        {
            // Tags are removed before entities are decoded, so "&lt;b&gt;" survives as the literal
            // text "<b>" rather than being stripped.
            string result = Regex.Replace(html, "<(.|\\n)*?>", string.Empty);
            foreach (KeyValuePair<string, string> item in characterReplacements)
            {
                // Each entity is replaced in one pass over the table; "&amp;" comes last, so
                // "&amp;lt;" becomes the literal text "&lt;" and is not decoded twice.
                result = result.Replace(item.Key, item.Value);
            }
            return result.Trim();
        }
    }
}

/*
 * Holds the site base URI and app version that WordPress reads.
 */
namespace PririTor
{
    public class WordPressConfiguration
    {
        public string SiteUri { get; set; }       
        public string AppVersion { get; set; }        
    }   
}

// Stand-in for Android.Text, Android.Util, Android.Net, Android.Media and Android.Graphics: HTML
// to plain text, log lines on standard error, URIs, the default notification sound, and PNG
// bitmaps of which the size is what counts.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0
    }

    public static class Html
    {
        public static ISpanned FromHtml(string source)
        {
            // Tags are stripped and entities decoded, leaving plain text with no spans; unlike
            // Android, <br> and <p> give no line breaks.
            return new Spanned(WebUtility.HtmlDecode(Regex.Replace(source, "<[^>]*>", string.Empty)));
        }

        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            return FromHtml(source);
        }

        private class Spanned : Java.Lang.Object, ISpanned
        {
            private readonly string _text;

            public Spanned(string text)
            {
                _text = text;
            }

            public override string ToString()
            {
                return _text;
            }
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg)
        {
            return Write("I", tag, msg);
        }

        public static int Verbose(string tag, string msg)
        {
            return Write("V", tag, msg);
        }

        public static int Error(string tag, string msg)
        {
            return Write("E", tag, msg);
        }

        private static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine("{0}/{1}: {2}", level, tag, msg);
            // Always 0 in this stub, unlike Android, which returns the number of bytes written.
            return 0;
        }
    }

    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _uri;

        private Uri(string uri)
        {
            _uri = uri;
        }

        public string Scheme
        {
            get { return _uri.Contains(':') ? _uri.Substring(0, _uri.IndexOf(':')) : null; }
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public static string Encode(string s)
        {
            return System.Uri.EscapeDataString(s);
        }

        public override string ToString()
        {
            return _uri;
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            return Android.Net.Uri.Parse("content://settings/system/notification_sound");
        }
    }
}

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return Decode(bytes.ToArray(), new Options());
        }

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length, Options opts)
        {
            return Task.Run(() => Decode(data.Skip(offset).Take(length).ToArray(), opts));
        }

        /// <summary>
        /// Reads a PNG's size; anything else can't be decoded and gives null. The sample size is
        /// rounded down to a power of two, as on a phone.
        /// </summary>
        private static Bitmap Decode(byte[] data, Options opts)
        {
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return null;
            }
            opts.OutWidth = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            opts.OutHeight = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            if (opts.InJustDecodeBounds)
            {
                return null;
            }
            int sample = 1;
            while (sample * 2 <= opts.InSampleSize)
            {
                sample *= 2;
            }
            return new Bitmap { Width = opts.OutWidth / sample, Height = opts.OutHeight / sample };
        }
    }
}

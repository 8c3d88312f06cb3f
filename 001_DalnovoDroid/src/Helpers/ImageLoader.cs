/*
 * Downloads an image over HTTP and shows it in an ImageView, decoding it twice: first only its
 * bounds, then at a sample size matched to the view. Download failures, including cancellation,
 * are written to the console and leave the view untouched.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Android.Widget;
using Android.Graphics;



namespace Dalnovo.Droid.Helpers
{
    class ImageLoader
    {
        WebClient _webClient = new WebClient();

        public async Task DisplayImageAsync (string imageUri, ImageView imageView)
        {
            _webClient = new WebClient ();
            var uri = new Uri (imageUri);
            var imageBytes = default (byte[]);

            try
            {
                imageBytes = await _webClient.DownloadDataTaskAsync(uri);
            }
            catch (TaskCanceledException)
            {
				Console.WriteLine ("Task Canceled!");
                return;
            }
            catch (Exception e)
            {
               	Console.WriteLine (e.ToString ());
                return;
            }
            
            // With InJustDecodeBounds set, the first decode returns no bitmap but fills OutWidth
            // and OutHeight for the scaling step.
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            await BitmapFactory.DecodeByteArrayAsync (imageBytes, 0, imageBytes.Length, options);

            // Scales by the shorter side: an 1200x800 image into a 200 high view gives 800 / 200 =
            // 4, a quarter-size decode; a view not laid out yet has no size and gets the full image.
            options.InSampleSize = imageView.Width == 0 || imageView.Height == 0 ? 1 : options.OutWidth > options.OutHeight ? options.OutHeight / imageView.Height : options.OutWidth / imageView.Width;
            // Cleared so the second decode produces the actual bitmap at the chosen sample size.
            options.InJustDecodeBounds = false;
            var loadedImage = await BitmapFactory.DecodeByteArrayAsync (imageBytes, 0, imageBytes.Length, options);
            Console.WriteLine ("Loaded!");
            imageView.SetImageBitmap (loadedImage);
        }
    }
}

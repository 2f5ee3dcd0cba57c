using Xamarin.Essentials;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GalbeRio.UtilityClass
{
    public class ImageDownloadUtility
    {
        /// <summary>
        /// Returns a null task, not a task with a null result, when there is no url or no internet.
        /// Callers must check for that before awaiting.
        /// </summary>
        public static Task<ImageSource> Download(string url)
        {
            if (url == null)
                return null;
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return null;
            
            return Task.Run(async () =>
            {
                using (var client = new HttpClient())
                {
                    ImageSource imageSource = null;
                    try
                    {
                        var bytes = await client.GetByteArrayAsync(url);
                        // The image is read into memory once and a new stream over it is returned
                        // on every call to the factory, so the image can be read again.
                        imageSource = ImageSource.FromStream(() => new MemoryStream(bytes));
                    }
                    catch (Exception)
                    {
                        return (ImageSource)string.Empty;
                    }
                    return imageSource;
                }
            });

        }
    }
}

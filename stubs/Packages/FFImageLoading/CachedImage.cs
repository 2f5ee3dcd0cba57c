// Stand-in for FFImageLoading.Forms (not served here): CachedImage, which the app uses as a plain Forms Image.
namespace FFImageLoading.Forms
{
    /// <summary>
    /// Shows its Source like Xamarin.Forms.Image; the app sets no caching options, so none are
    /// kept here.
    /// </summary>
    public class CachedImage : Xamarin.Forms.Image
    {
    }
}

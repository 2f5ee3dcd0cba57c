// Stand-in for ZXing.Net.Mobile.Forms (not served here): the namespace only, which MobileTimeClockPage imports but never calls into.
namespace ZXing.Net.Mobile.Forms
{
    /// <summary>The camera barcode scanner view; the app places none, so it scans nothing here.</summary>
    public class ZXingScannerView : Xamarin.Forms.View
    {
    }
}

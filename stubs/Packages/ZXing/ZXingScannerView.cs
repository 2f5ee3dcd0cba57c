// Stand-in for ZXing.Net.Mobile.Forms (not served here): the camera scanner view. What the camera
// sees is handed to it as pixels, and the served ZXing.Net decodes them.
using System;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Scans while IsScanning and IsAnalyzing are set: a decoded code raises OnScanResult.
    /// </summary>
    public class ZXingScannerView : Xamarin.Forms.View
    {
        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; }

        public event Action<Result> OnScanResult;

        /// <summary>The camera frame: RGB pixels, three bytes each, row by row.</summary>
        public void ShowToCamera(byte[] rgbPixels, int width, int height)
        {
            if (!IsScanning || !IsAnalyzing)
            {
                return;
            }
            var reader = new BarcodeReaderGeneric { Options = { PossibleFormats = new[] { BarcodeFormat.QR_CODE } } };
            var result = reader.Decode(new RGBLuminanceSource(rgbPixels, width, height, RGBLuminanceSource.BitmapFormat.RGB24));
            if (result != null)
            {
                OnScanResult?.Invoke(result);
            }
        }
    }
}

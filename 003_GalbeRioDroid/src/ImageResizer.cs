/*
 * Downscales an encoded image by a whole-number factor chosen from its longer side, keeps each
 * side at least 150 pixels, and re-encodes it as JPEG at quality 100.
 */
using GalbeRio.Client;
using System.IO;
using Android.Graphics;

namespace GalbeRio.Droid
{
    public class ImageResizer : IImageResizer
    {
        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            // Empty input is returned unchanged without decoding.
            if(imageData.Length == 0)
                return imageData;

            // Load the bitmap 
            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            float scaleWidth = 0, scaleHeight=0;

            int originalHeight = originalImage.Height;
            int origincalWidth = originalImage.Width;
            int nScale = 0;

            if (originalHeight > origincalWidth)
            {
                // The factor is truncated to an integer. For example, a 3000x4000 image with
                // height 1000 gives 4, and the result is 750x1000.
                nScale = (int)(originalHeight / height);
            }
            else
            {
                nScale = (int)(origincalWidth / width);
            }

            // An image already smaller than the target gets factor 1, so it is never enlarged by
            // the factor.
            if (nScale < 1)
                nScale = 1;

            // Integer division happens before the float assignment, so fractions are dropped.
            scaleHeight = originalHeight / nScale;
            scaleWidth = origincalWidth / nScale;

            // Each side is raised to 150 on its own, which can change the aspect ratio: a 4000x400
            // image with factor 4 becomes 1000x150, not 1000x100.
            if (scaleHeight < 150)
                scaleHeight = 150;

            if (scaleWidth < 150)
                scaleWidth = 150;

            Bitmap resizedImageBitmap = Bitmap.CreateScaledBitmap(originalImage, (int)scaleWidth, (int)scaleHeight, false);

            using (MemoryStream ms = new MemoryStream())
            {
                resizedImageBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                // Only the decoded original is recycled here; the scaled bitmap is left to the
                // garbage collector.
                originalImage.Recycle();
                return ms.ToArray();
            }
        }
    }
}

/*
 * Renders a signature pad to JPEG using the app's standard image settings and returns the bytes,
 * or null if anything throws.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SignaturePad.Forms;
using GalbeRio.Helpers;

namespace GalbeRio.UtilityClass
{
    public class SignaturePadUtility
    {
        public static async Task<byte[]> SignatureStream(SignaturePadView signaturePad)
        {
            try
            {
                var stream = await signaturePad.GetImageStreamAsync(SignatureImageFormat.Jpeg, ImageConverter.StandardImageSettings());

                using (var binaryReader = new BinaryReader(stream))
                {
                    // Rewinds the stream before reading so that all Length bytes are read.
                    // Disposing the reader also disposes the image stream.
                    binaryReader.BaseStream.Position = 0;
                    return binaryReader.ReadBytes((int)stream.Length);
                }
            }
            catch (Exception) { }
            return null;
        }
    }
}

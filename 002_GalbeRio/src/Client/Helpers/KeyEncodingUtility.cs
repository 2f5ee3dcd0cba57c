/*
 * Wraps a string in two layers of Base64: the UTF-8 bytes are Base64-encoded, and then that
 * result's UTF-16 little-endian bytes are Base64-encoded again. Decoding removes the layers in
 * reverse order and returns null instead of throwing on bad input.
 */
using System;
using System.Text;

namespace GalbeRio.Client.Helpers
{
    public static class KeyEncodingUtility
    {
        public static string KeyEncode(string plainText)
        {
            var unicodeText = Base64Encode(plainText);
            // For example, "A" becomes "QQ==", which then becomes "UQBRAD0APQA=".
            return UnicodeEncode(unicodeText);
        }

        public static string KeyDecode(string encodedText)
        {
            var unicodeText = UnicodeDecode(encodedText);
            // If the outer layer fails, null reaches Base64Decode, and its catch also turns that
            // into null.
            return Base64Decode(unicodeText);
        }

        private static string Base64Encode(string plainText)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(plainText));
        }

        private static string Base64Decode(string base64EncodedData)
        {
            try
            {
                var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
                return System.Text.Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
            }
            catch (Exception)
            {
                // Invalid Base64 or a null argument ends here, so callers must check the result
                // for null.
                return null;
            }
        }

        private static string UnicodeEncode(string plainText)
        {
            return Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(plainText));
        }

        private static string UnicodeDecode(string unicodeEncodedData)
        {
            try
            {
                var unicodeEncodedBytes = Convert.FromBase64String(unicodeEncodedData);
                return System.Text.Encoding.Unicode.GetString(unicodeEncodedBytes, 0, unicodeEncodedBytes.Length);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

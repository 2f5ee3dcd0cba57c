/*
 * Builds a file viewer key for a person from the FilePreviewKey setting.
 */
using System;
using System.Text;
using GalbeRio.Client;

namespace GalbeRio.Common.Helpers
{
    public class FileViewerKeyUtility
    {
        public static string Create(int personId)
        {
            // The person id's decimal text comes first, then the key. Example: id 42 with key "ab"
            // gives "42ab", which encodes as "NDJhYg==".
            var key = string.Format("{0}{1}", personId, AppSettingsManager.Instance.AppSettings.FilePreviewKey);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(key));
        }
    }
}

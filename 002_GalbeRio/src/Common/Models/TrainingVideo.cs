/*
 * Training video metadata with a URL computed from its file name.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class TrainingVideo
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string FileName { get; set; }

        public bool IsActive { get; set; }

        public DateTime? CreatedDateTime { get; set; }

        /// <summary>
        /// Reads the app settings on every access and concatenates the base blob endpoint, the
        /// training video folder constant and FileName with no separator added. Any slashes must
        /// therefore already be in those parts.
        /// </summary>
        public string URLPath
        {
            get { return string.Format("{0}{1}{2}",Client.AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint, Constants.BLOB_TRAINING_VIDEO_FOLDER, FileName); }
        }
    }
}

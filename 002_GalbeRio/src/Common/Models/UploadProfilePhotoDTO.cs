/*
 * Names a person and the old and new image base names for a profile photo upload.
 */
using GalbeRio.Client;

namespace GalbeRio.Common.Models
{
    public class UploadProfilePhotoDTO
    {
        public int PersonId { get; set; }
        public string OldImageBaseName { get; set; }
        public string ImageBaseName { get; set; }
    }
}

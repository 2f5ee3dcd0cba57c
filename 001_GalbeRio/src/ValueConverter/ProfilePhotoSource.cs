using GalbeRio.UtilityClass;

namespace GalbeRio.ValueConverter
{
    /// <summary>
    /// What a profile photo shows: the uploaded photo named by its image base name, else the
    /// default picture for the gender.
    /// </summary>
    public class ProfilePhotoSource
    {
        public string DefaultImageBaseName { get; set; }
        public string Gender { get; set; }

        public string PhotoPath => string.IsNullOrEmpty(DefaultImageBaseName)
            ? ProfilePhotoUtility.GetDefaultProfilePhotoPath(Gender)
            : ProfilePhotoUtility.GetProfilePhoto(DefaultImageBaseName);
    }
}

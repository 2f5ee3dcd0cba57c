/*
 * Chooses bundled default profile images from a gender code and builds profile photo URLs under
 * the blob endpoint. Gender codes are compared case-insensitively: "m" maps to the male image, "f"
 * to the female image, and anything else to the other image. GetDefaultImageSource reads the
 * current user's gender from UserDefaultsManager.
 */
using System;
using GalbeRio.Client;
using GalbeRio.Common;
using GalbeRio.Common.Helpers;

using GalbeRio.Helpers;
using Xamarin.Forms;

namespace GalbeRio.UtilityClass
{
    public static class ProfilePhotoUtility
    {
        private const string PHOTO_PROFILE_MALE_VALUE = "m";
        private const string PHOTO_PROFILE_FEMALE_VALUE = "f";

        public static string GetDefaultProfilePhotoPath(string gender)
        {
            // A null gender falls back to the male image.
            if(gender == null) return Constants.PHOTO_MALE_PATH;
            if(gender.ToLower() == PHOTO_PROFILE_MALE_VALUE) return Constants.PHOTO_MALE_PATH;
            return gender.ToLower() == PHOTO_PROFILE_FEMALE_VALUE ? Constants.PHOTO_FEMALE_PATH : Constants.PHOTO_OTHER_PATH;
        }

        public static string GetProfilePhoto(string imageBaseName)
        {
            // No separators are added, so the base name "abc" gives the endpoint, then the base
            // path, then "abc_medium.jpg".
            var url = $"{AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint}" + $"{Constants.PHOTO_PROFILE_BASE_PATH}" + $"{imageBaseName}" + $"{"_medium.jpg"}";
            return url;
        }

        public static ImageSource GetDefaultImageSource()
        {
            if (UserDefaultsManager.CurrentUserGender.ToLower() == PHOTO_PROFILE_MALE_VALUE)
                return ImageSource.FromFile(Constants.PHOTO_MALE_PATH);
            return ImageSource.FromFile(UserDefaultsManager.CurrentUserGender.ToLower() == PHOTO_PROFILE_FEMALE_VALUE ? Constants.PHOTO_FEMALE_PATH : Constants.PHOTO_OTHER_PATH);
        }
    }
}

/*
 * Lets the user get a photo from either the camera or the gallery through an action sheet, then
 * checks the result. ProvidePicker shows the sheet and sends the choice to TakePhotoAsync or
 * PickPhotoAsync. Each of these builds options from the caller's options or from defaults, calls
 * the platform IImageProviderService, and passes the returned MediaDetail to CheckFile. CheckFile
 * turns the known error codes into an alert and a null result, so callers only need to test for
 * null.
 */
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.MediaPicker;
using GalbeRio.Interfaces;
using System;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace GalbeRio.UtilityClass.CustomImagePicker
{
    public class ImagePickerUtility
    {
        /// <summary>
        /// Any answer other than the two photo options, such as cancel, gives null. Both option
        /// arguments default to null, so an omitted argument makes the helper use its defaults.
        /// </summary>
        public static async Task<MediaDetail> ProvidePicker(StoreCameraMediaOptions rawCameraOptions = default, PickMediaOptions rawPickMediaOptions = default)
        {
            var dialogService = DependencyService.Get<IDialogService>();
            var action = await dialogService.ShowDisplayAcionSheetView(Constants.ACTIONSHEETVIEW_PICK_PHOTO_TITLE_MESSAGE, Constants.ACTIONSHEETVIEW_CANCEL, null, Constants.ACTIONSHEETVIEW_PHOTO_OPTION_GALLERY, Constants.ACTIONSHEETVIEW_PHOTO_OPTION_CAMERA);
            switch(action)
            {
                case Constants.ACTIONSHEETVIEW_PHOTO_OPTION_CAMERA:
                    return await TakePhotoAsync(dialogService, rawCameraOptions);
                case Constants.ACTIONSHEETVIEW_PHOTO_OPTION_GALLERY:
                    return await PickPhotoAsync(dialogService, rawPickMediaOptions);
                default:
                    return null;
            }
        }

        public static async Task<MediaDetail> PickPhotoAsync(IDialogService dialogService, PickMediaOptions rawPickMediaOptions = default)
        {
            var service = DependencyService.Get<IImageProviderService>();
            // Picked photos always rotate; with no options the size is Small.
            var pickMediaOptions = new PickMediaOptions { PhotoSize = rawPickMediaOptions == null ? PhotoSize.Small : rawPickMediaOptions.PhotoSize, RotateImage = true };
            var file = await service.PickPhotoAsync(pickMediaOptions);

            return await CheckFile(file,dialogService);
        }

        /// <summary>
        /// Unlike PickPhotoAsync, this path lets the caller turn rotation off, and it also takes
        /// size and camera from the given options. The storage directory is fixed whatever options
        /// are passed.
        /// </summary>
        public static async Task<MediaDetail> TakePhotoAsync(IDialogService dialogService, StoreCameraMediaOptions rawCameraOptions = default)
        {
            var service = DependencyService.Get<IImageProviderService>();
            // With no options: Small, rotation on, rear camera.
            var cameraMediaOptions = new StoreCameraMediaOptions
            {
                Directory = "Guardhouse",
                PhotoSize = rawCameraOptions == null ? PhotoSize.Small : (PhotoSize)rawCameraOptions.PhotoSize,
                RotateImage = rawCameraOptions == null || rawCameraOptions.RotateImage,
                DefaultCamera = rawCameraOptions == null ? CameraDevice.Rear : rawCameraOptions.DefaultCamera
            };

            var file = await service.TakePhotoAsync(cameraMediaOptions);
            return await CheckFile(file, dialogService);
        }

        /// <summary>
        /// A null file gives null with no alert, while each listed error code shows an alert first
        /// and then gives null. A file with no ErrorCode, or with a code the switch does not list,
        /// is returned unchanged.
        /// </summary>
        static async Task<MediaDetail> CheckFile(MediaDetail file, IDialogService dialogService)
        {
            if (file == null) return null;

            if (file.ErrorCode != null)
            {
                switch (file.ErrorCode)
                {
                    case ImageProviderErrorCode.ExceptionError:
                        await dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK, false);
                        return null;
                    case ImageProviderErrorCode.PickPhotoNotSupported:
                        await dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_PICK_PHOTO_NOT_SUPPORTED_MESSAGE, Constants.ALERTVIEW_OK, false);
                        return null;
                    case ImageProviderErrorCode.TakePhotoNotSupported:
                        await dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TAKE_PHOTO_NOT_SUPPORTED_MESSAGE, Constants.ALERTVIEW_OK, false);
                        return null;
                    case ImageProviderErrorCode.PermissionNotGranted:
                        // When the dialog result is true, the app's settings page is opened so the
                        // user can grant access. In both cases null is returned, so the user has
                        // to start the picker again.
                        var goToPermission = await dialogService.ShowDisplayAlertView("Permission Request", "Guardhouse requires access to Camera and storage in order to use this feature. Please enable on Settings.", "Ok", "Cancel", false);
                        if(goToPermission)
                        {
                            // This is posted to the main thread and not awaited, so CheckFile
                            // returns null without waiting for the settings page to open.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                var service = DependencyService.Get<IPermission>();
                                service.OpenAppSettings();
                            });
                        }                      
                        return null;
                }
            }
            return file;
        }
    }
}

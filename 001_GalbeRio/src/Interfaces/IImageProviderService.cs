namespace GalbeRio.Interfaces
{
    using System.Threading;
    using System.Threading.Tasks;
    using GalbeRio.Common.Models.MediaPicker;

    /// <summary>
    /// Image provider service.
    /// </summary>
    public interface IImageProviderService
    {
        /// <summary>
        /// Determines whether picking photo is supported.
        /// </summary>
        /// <returns>True or false value of whether picking photo is supported.</returns>
        bool IsPickPhotoSupported();

        /// <summary>
        /// Determines whether taking photo is supported.
        /// </summary>
        /// <returns>True or false value of whether taking  photo is supported.</returns>
        bool IsTakePhotoSupported();

        /// <summary>
        /// Picks the photo asynchronous.
        /// </summary>
        /// <returns>Media detail value.</returns>
        /// <param name="mediaOptions">Used optionally to control the selection of media (video or photo, quality, size, format etc) see <see cref="PickMediaOptions"/> for details.</param>
        Task<MediaDetail> PickPhotoAsync(PickMediaOptions mediaOptions = null, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Takes the photo asynchronous.
        /// </summary>
        /// <returns>Media detail value.</returns>
        /// <param name="cameraMediaOptions">Used optionally to control the camera preferences therefore allowing more granular control over the behavior and look of the camera when using <see cref="TakePhotoAsync"/>. See <see cref="StoreCameraMediaOptions"/> for details.</param>
        Task<MediaDetail> TakePhotoAsync(StoreCameraMediaOptions cameraMediaOptions = null, CancellationToken token = default(CancellationToken));
    }
}

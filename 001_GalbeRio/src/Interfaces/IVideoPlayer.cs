namespace GalbeRio.Interfaces
{
    using GalbeRio.Common.Models;

    /// <summary>
    /// Video player.
    /// </summary>
    public interface IVideoPlayer
    {
        /// <summary>
        /// Plays the specified video.
        /// </summary>
        /// <param name="trainingVideo">Training video.</param>
        void Play(TrainingVideo trainingVideo);
    }
}

/*
 * Photo size choices, from Small at 0 up to MaxWidthHeight at 5.
 */
namespace GalbeRio.Common.Models.MediaPicker
{
    public enum PhotoSize
    {
        Small = 0,
        Medium = 1,
        Large = 2,
        Full = 3,
        Custom = 4,
        MaxWidthHeight = 5
    }
}

/*
 * Contract for resizing image bytes to a float width and height.
 */
namespace GalbeRio.Client {
    public interface IImageResizer {
        byte[] ResizeImage(byte[] imageData, float width, float height);
    }
}

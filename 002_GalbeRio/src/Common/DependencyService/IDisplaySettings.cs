/*
 * Declares reading the display height and width as integers.
 */
namespace GalbeRio.Common.DependencyService
{
    public interface IDisplaySettings
    {
        int GetHeight();
        int GetWidth();
    }
}

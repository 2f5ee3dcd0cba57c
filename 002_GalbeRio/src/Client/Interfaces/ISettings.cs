/*
 * Declares a single parameterless call that opens settings.
 */
namespace GalbeRio.Client.Interfaces
{
    public interface ISettings
    {
        void OpenSettings();
    }
}

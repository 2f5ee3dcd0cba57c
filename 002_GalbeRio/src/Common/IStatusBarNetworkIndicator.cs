/*
 * Declares showing or hiding the status bar's network activity indicator.
 */
namespace GalbeRio.Common
{
    public interface IStatusBarNetworkIndicator
    {
        void ShowNetworkActivityIndicatorVisible(bool isShown);
    }
}

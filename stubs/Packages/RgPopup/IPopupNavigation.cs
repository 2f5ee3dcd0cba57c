// Stand-in for Rg.Plugins.Popup (not served here): the Contracts namespace only, which MobileTimeClockPage imports but never calls into.
namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>The popup navigation service's contract; the app shows no popups through it.</summary>
    public interface IPopupNavigation
    {
    }
}

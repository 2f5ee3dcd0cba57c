/*
 * A cell reports a tapped key with its button and activity indicator.
 */
using Xamarin.Forms;

namespace GalbeRio
{
    public interface IStaffButtonCell
    {
        void OnValueTapped(string key, Button button, ActivityIndicator activityIndicator);
    }
}

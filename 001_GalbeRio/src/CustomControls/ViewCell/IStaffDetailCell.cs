/*
 * Contract for a cell to report a tapped value by its string key.
 */
using Xamarin.Forms;
using GalbeRio.CustomControls.ViewCell;
using GalbeRio.CustomViews;

namespace GalbeRio.CustomControls.ViewCell
{
    public interface IStaffDetailCell
    {
        void OnValueTapped(string key);
    }
}

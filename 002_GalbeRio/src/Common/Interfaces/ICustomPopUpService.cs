/*
 * Declares showing a Xamarin.Forms ContentView as a dialog and dismissing it.
 */
using Xamarin.Forms;

namespace GalbeRio.Common.Interfaces
{
    public interface ICustomPopUpService
{
    void ShowDialogView(ContentView contentView);
    void DismissDialogView();
    }
}

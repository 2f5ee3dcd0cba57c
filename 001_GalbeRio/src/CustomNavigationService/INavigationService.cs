/*
 * Awaitable push and pop for normal and modal page stacks, plus a lookup of the current modal
 * page.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GalbeRio.CustomNavigationService
{
    public interface INavigationService {
        Task PushModalAsync(Page page);
        Task PopModalAsync();
        Task PushAsync(Page page);
        Task PopAsync();
        Task PushModalAsync(NavigationPage navigationPage);
        Page GetCurrentModalPage();
    }
}

/*
 * Each call looks up the top page again from Application.Current.MainPage, so pushes and pops act
 * on whichever page is on top at that moment. The assembly attribute registers this class with
 * DependencyService, so DependencyService.Get for INavigationService can return it.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(GalbeRio.CustomNavigationService.NavigationService))]

namespace GalbeRio.CustomNavigationService
{
    /// <summary>
    /// Navigates from the page on top: the last modal page if one is shown, else the main page.
    /// </summary>
    public class NavigationService : INavigationService
    {
        static INavigation Navigation
        {
            get
            {
                var main = Application.Current.MainPage;
                // While modals are shown, the last one in ModalStack is on top, and its own
                // Navigation is used instead of the main page's.
                return (main.Navigation.ModalStack.LastOrDefault() ?? main).Navigation;
            }
        }

        public Task PushModalAsync(Page page) => Navigation.PushModalAsync(page);

        public Task PopModalAsync() => Navigation.PopModalAsync();

        public Task PushAsync(Page page) => Navigation.PushAsync(page);

        public Task PopAsync() => Navigation.PopAsync();

        public Task PushModalAsync(NavigationPage navigationPage) => Navigation.PushModalAsync(navigationPage);

        /// <summary>
        /// Unlike the Navigation property, this returns null rather than the main page when no
        /// modal is shown.
        /// </summary>
        public Page GetCurrentModalPage() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault();
    }
}

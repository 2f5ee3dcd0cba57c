using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.Menu;

namespace GalbeRio.Views.Common.OnboardProcess
{
    /// <summary>
    /// Shown once, after the first sign-in on a new install: explains the permissions before the
    /// device asks for them, then opens the main menu.
    /// </summary>
    public partial class PermissionPrimingPage : BaseContentPage
    {
        public PermissionPrimingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each permission is asked in turn; the main menu opens whatever the answers, and the
        /// features that need a refused permission ask again when used.
        /// </summary>
        async void ContinueButton_Clicked(object sender, EventArgs e)
        {
            await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            await Permissions.RequestAsync<Permissions.Camera>();
            Application.Current.MainPage = new RootPage();
        }
    }
}

/*
 * Builds the page's XAML layout, then binds it to a new ForceUpdateViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Common.ForceUpdate
{
    public partial class ForceUpdatePage : ContentPage
    {
        public ForceUpdatePage()
        {
            InitializeComponent();
            // Each page instance gets its own view model; none is shared.
            BindingContext = new ForceUpdateViewModel();
        }
    }
}

/*
 * A Xamarin.Forms content page whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Common.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPageDetail : ContentPage
    {
        public RootPageDetail()
        {
            // Loads the XAML layout; its controls exist only after this call.
            InitializeComponent();
        }
    }
}

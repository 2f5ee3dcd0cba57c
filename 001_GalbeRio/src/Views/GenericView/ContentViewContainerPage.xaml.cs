/*
 * Wraps any ContentView in a page by placing it in the XAML Container element once components
 * load.
 */
using Xamarin.Forms;

namespace GalbeRio.Views.GenericView
{
    public partial class ContentViewContainerPage : ContentPage
    {
        public ContentViewContainerPage(ContentView contentView)
        {
            InitializeComponent();


            Container.Content = contentView;
        }
    }
}

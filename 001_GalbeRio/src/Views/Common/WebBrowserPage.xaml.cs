/*
 * Shows the given URL in the XAML-defined webView, with the given page title.
 */
using Xamarin.Forms;
using GalbeRio.Helpers;

namespace GalbeRio.Views.Common{
    public partial class WebBrowserPage : ContentPage{

        public WebBrowserPage(string title, string URL)
        {
            InitializeComponent();

            webView.Source = URL;
            this.Title = title;
        }
    }
}

/*
 * A CustomViewCell subclass whose layout comes from compiled XAML, loaded when the cell is
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.CustomControls.Control;

namespace GalbeRio.Views.Common.Menu.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemMenuViewCell : CustomViewCell
    {
        public ItemMenuViewCell()
        {
            // Builds the views declared in the XAML; the cell has no content until this runs.
            InitializeComponent();
        }
    }
}

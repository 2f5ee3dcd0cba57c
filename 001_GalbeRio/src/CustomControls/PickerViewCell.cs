/*
 * Builds a form row with a label requested at 80 units wide on the left and one interchangeable
 * input view added after it in a horizontal stack.
 */
using GalbeRio.Helpers;
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class PickerViewCell: Xamarin.Forms.ViewCell
    {
        Label _label { get; set; }
        View _picker { get; set; }
        StackLayout _layout { get; set; }

        /// <summary>
        /// Reads and writes the label's Text directly; it is not a bindable property.
        /// </summary>
        internal string Label
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        /// <summary>
        /// Set-only: each assignment removes the previously set view before adding the new one, so
        /// the row keeps at most one picker beside the label.
        /// </summary>
        internal View Picker
        {
            set
            {   
                if (_picker != null)
                    _layout.Children.Remove(_picker);

                _picker = value;
                _layout.Children.Add(_picker); 
            }
        }

        internal PickerViewCell()
        {
            _label = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Utils.GetFontSize(),
                WidthRequest = 80,
            };

            _layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 5),
                Children = { _label }
            };

            View = _layout;
        }
    }
}

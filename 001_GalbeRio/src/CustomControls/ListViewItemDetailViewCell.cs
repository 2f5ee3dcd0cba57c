/*
 * Builds a list row with a text label that fills the width, followed by a 12-unit-high detail
 * arrow image at the right end. The text comes from the cell's own DisplayText bindable property.
 * The constructor makes the cell its own BindingContext, so the label's DisplayText binding reads
 * from the cell itself.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class ListViewItemDetailViewCell : Xamarin.Forms.ViewCell
    {

        /// <summary>
        /// Registered under the name DisplayText, so the CLR property, the label's binding path and
        /// the change notification all use one name; the default is null and bindings flow one way
        /// into the cell.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                "DisplayText",
                typeof(string),
                typeof(ListViewItemDetailViewCell),
                default(string),
                BindingMode.OneWay);

        public string DisplayText
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
                OnPropertyChanged("DisplayText");
            }
        }
        /// <summary>
        /// The text starts 20 units from the cell's left edge: 10 from the outer stack's padding
        /// plus 10 from the inner stack's.
        /// </summary>
        public ListViewItemDetailViewCell()
        {//Eintrag Name
            var textCell = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            textCell.SetBinding(Label.TextProperty, "DisplayText");

            //StackLayout Namensteil
            var textCellStack = new StackLayout
            {
                Padding = new Thickness(10, 0, 0, 0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    textCell
                }
            };
            //Eintrag Details-->Pfeil
            var detailImageView = new Image
            {
                Source = "icon_detail.png",
                HeightRequest = 12,
                HorizontalOptions = LayoutOptions.End
            };
            //StackLayout gesamt
            var stackLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(10, 5, 10, 5),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                                textCellStack,
                                detailImageView
                           }
            };
            View = stackLayout;
            BindingContext = this;
        }
    }
}

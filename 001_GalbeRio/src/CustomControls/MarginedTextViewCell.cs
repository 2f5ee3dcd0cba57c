/*
 * Builds a text-only list row whose label shows the cell's own DisplayText bindable property; the
 * constructor makes the cell its own BindingContext, so the label's binding path resolves against
 * the cell.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class MarginedTextViewCell : Xamarin.Forms.ViewCell
    {
        /// <summary>
        /// The name, type and default match ListViewItemDetailViewCell's property, but this
        /// registration is owned by MarginedTextViewCell, so the two are separate properties.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                "DisplayText",
                typeof(string),
                typeof(MarginedTextViewCell),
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
        /// The 35-unit padding on the inner stack plus the outer stack's 10 puts the text 45 units
        /// from the left edge, compared with 20 in ListViewItemDetailViewCell.
        /// </summary>
        public MarginedTextViewCell()
        {
            //Eintrag Name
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
                Padding = new Thickness(35, 0, 0, 0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    textCell
                }
            };

            //StackLayout gesamt
            var stackLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(10, 5, 10, 5),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                                textCellStack
                           }
            };
            View = stackLayout;
            // Setting the context after the binding still works, because bindings re-resolve when
            // the context changes.
            BindingContext = this;
        }
    }
}

/*
 * A list cell for one offered shift, with accept and reject buttons whose text sizes come from one
 * shared base font size. Each button's text color is worked out from its background color. A
 * bindable flag sets the accept button's caption. Each click reads the shift grouping stored as
 * that button's command parameter and passes it to subscribers through the matching event.
 */
using System;
using Xamarin.Forms;
using static GalbeRio.Common.Constants;
using GalbeRio.CustomControls;
using GalbeRio.Helpers;

namespace GalbeRio.Views.Common.OfferedShifts
{
    public partial class OfferedShiftViewCell : ViewCell
    {
        /// <summary>
        /// The sizes are offsets from one base, so a base of 16 gives 18, 16 and 12.
        /// </summary>
        public double BigFontSize { get { return Utils.GetFontSize() + 2; } }
        public double FontSize { get { return Utils.GetFontSize(); } }
        public double SmallFontSize { get { return Utils.GetFontSize() - 4; } }

        public Color ButtonBorderColor
        {
            get { return App.BlueGreenBgColor; }
        }

        public Color AcceptButtonTextColor
        {
            // The color is worked out on each read: the brand color on a white background, and
            // white on any other.
            get { return AcceptButton.BackgroundColor == Color.White ? App.BlueGreenBgColor : Color.White; }
        }

        public Color RejectButtonTextColor
        {
            get { return RejectButton.BackgroundColor == Color.White ? App.BlueGreenBgColor : Color.White; }
        }

        public static readonly BindableProperty IsHireFirstRespondentProperty = BindableProperty.Create("IsHireFirstRespondent", typeof(bool), typeof(OfferedShiftViewCell),
          propertyChanged: IsHireFirstRespondentPropertyChanged);

        public bool IsHireFirstRespondent
        {
            get { return (bool)GetValue(IsHireFirstRespondentProperty); }
            set { SetValue(IsHireFirstRespondentProperty, value); }
        }

        /// <summary>
        /// Runs only when the value changes, so a flag left at its default false never sets the
        /// caption here.
        /// </summary>
        private static void IsHireFirstRespondentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tileView = (OfferedShiftViewCell)bindable;
            var value = (bool)newValue;
            tileView.AcceptButton.Text = value ? OfferShift.CLAIM_SHIFT_BUTTON : OfferShift.REQUEST_SHIFT_BUTTON;
        }

        public event EventHandler<OfferedShiftsGrouping> AcceptButtonEvent;
        public event EventHandler<OfferedShiftsGrouping> RejectButtonEvent;

        public OfferedShiftViewCell()
        {
            InitializeComponent();
            // This comes after InitializeComponent, which creates badgeImageView.
            this.badgeImageView.Source = ImageSource.FromFile("red_circle.png");

        }
        private void AcceptHandle_Clicked(object sender, EventArgs e)
        {
            // The command parameter must hold an OfferedShiftsGrouping, or the cast throws, and a
            // handler must be attached before a click.
            var grouping = (OfferedShiftsGrouping)((Button)sender).CommandParameter;
            AcceptButtonEvent.Invoke(sender, grouping);
        }

        private void RejectHandle_Clicked(object sender, EventArgs e)
        {
            var grouping = (OfferedShiftsGrouping)((Button)sender).CommandParameter;
            RejectButtonEvent.Invoke(sender, grouping);
        }
    }
}

/*
 * Builds a list row for one shift: a framed date badge on the left and, on the right, the
 * time-clock buttons, position, location, notes and the confirm and reject buttons. Most labels
 * and every button parameter come from bindings on the row's binding context, so a recycled cell
 * shows whichever shift it is bound to. Button clicks and the notes-link tap cast the bound item
 * to EmployeeScheduleShift and raise a public event, so the page holding the list handles each
 * action. Some children are added only when a company setting or user default is on, and those
 * values are read once, when the cell is built. After construction, outside code drives the
 * confirmation look through SetShiftConfirmationStatus and SetActivityIndicatorEnable, and fills
 * the long note through RefreshLongNotes once _model is set.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls.Control;
using GalbeRio.Helpers;

namespace GalbeRio.CustomControls.ViewCell
{
    /// <summary>
    /// A row cell whose whole view tree is built in the constructor and then kept. Only the
    /// confirmation buttons, the confirmation spinner and the long-note label stay reachable
    /// afterwards.
    /// </summary>
    public class MyScheduleViewCell : Xamarin.Forms.ViewCell
    {

        /// <summary>
        /// Each event carries the shift taken from the clicked control's CommandParameter. The
        /// handlers raise these events without a null check, so a page that uses the cell
        /// subscribes to all of them.
        /// </summary>
        public event EventHandler<EmployeeScheduleShift> AcceptButtonEvent;
        public event EventHandler<EmployeeScheduleShift> RejectButtonEvent;

        public event EventHandler<EmployeeScheduleShift> ClockInButtonEvent;

        public event EventHandler<EmployeeScheduleShift> ClockOutButtonEvent;

        public event EventHandler<EmployeeScheduleShift> AddNotesLinkLabelTappedEvent;

        public event EventHandler<EmployeeScheduleShift> AddNotesButtonTappedEvent;

        /// <summary>
        /// Shift state read by RefreshLongNotes. It is not set anywhere in this class, so it must
        /// be assigned before that method runs.
        /// </summary>
        public MyScheduleShiftModel _model;

        /// <summary>
        /// Day notes turned into labels when the layout is built. Only what the list holds at that
        /// moment is shown, because nothing rebuilds the labels later.
        /// </summary>
        private List<ScheduleNoteModel> _notes;

        /// <summary>
        /// Public texts for the confirmation buttons. No button Text is assigned from them inside
        /// this class.
        /// </summary>
        public static string ConfirmButtonText = "CONFIRM";
        public static string ConfirmedButtonText = "CONFIRMED";

        public static string RejectButtonText = "REJECT";
        public static string RejectedButtonText = "REJECTED";

        /// <summary>
        /// Public so that outside code can set their text or parameter. Both are created even when
        /// the reject button is not added to the layout.
        /// </summary>
        public CustomButton ConfirmButton;
        public CustomButton RejectButton;

        /// <summary>
        /// The spinner beside the confirm and reject buttons. It is hidden and stopped until
        /// SetActivityIndicatorEnable(true) is called.
        /// </summary>
        private ActivityIndicator shiftConfirmationActivityIndicator;

        private Label _longNoteLabel;

        /// <summary>
        /// Builds the row as a horizontal strip: the date badge first, then the detail column with
        /// the confirmation row appended at its bottom.
        /// </summary>
        public MyScheduleViewCell()
        {
            StackLayout verticalContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,

                BackgroundColor = Color.White,
                Padding = Device.RuntimePlatform == Device.Android ? new Thickness(0, 10, 0, 0) : new Thickness(0, 10, 0, 0),
                Spacing = 0,
            };

            // The confirmation row is added only after the detail layout returns, so it sits below
            // every note label.
            StackLayout scheduleContainer = CreateScheduleDetailLayout();
            scheduleContainer.Children.Add(InitializeShiftConfirmationLayout());
            ContentView dateContainer = CreateDateView();
            // Gives the date badge a minimum width of 100, so the detail column cannot squeeze it
            // below that.
            dateContainer.MinimumWidthRequest = 100;
            verticalContainer.Children.Add(dateContainer);
            verticalContainer.Children.Add(scheduleContainer);

            View = verticalContainer;
        }

        /// <summary>
        /// Builds the detail column from top to bottom: a time row with clock buttons, position
        /// with an optional notes link, location, the optional position note, the short note, the
        /// long note and any day notes.
        /// </summary>
        private StackLayout CreateScheduleDetailLayout()
        {
            StackLayout verticalContainer = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 5, 0, 0)
            };

            // This label has no binding or text set here, so it stays empty unless outside code
            // fills it.
            Label dateLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = Utils.GetFontSize(),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            StackLayout timeClockContainer = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 5, 0)
            };

            // The date label sits at the start of the row, and the clock button stack is pushed to
            // the end by its EndAndExpand option.
            timeClockContainer.Children.Add(dateLabel);
            timeClockContainer.Children.Add(InitializeTimeClockView());
            verticalContainer.Children.Add(timeClockContainer);

            Label positionLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = Utils.GetFontSize(),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
            };
            positionLabel.SetBinding(Label.TextProperty, "EmployeeSchedule.PositionName");

            // Underlined link text with a font six points smaller than the base size. No Text is
            // set here, so the link shows only text that outside code assigns.
            var addNotesTextLabel = new CustomLabel()
            {
                TextColor = App.BlueGreenBgColor,
                IsUnderlined = true,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.End,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = Utils.GetFontSize() - 6,
            };
            var addNotesTapGesture = new TapGestureRecognizer();
            // Binding the parameter to "." passes the whole bound shift. That object comes back as
            // TappedEventArgs.Parameter in the handler below.
            addNotesTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            addNotesTapGesture.Tapped += (sender, e) =>
            {
                var shiftSchedule = (EmployeeScheduleShift)((TappedEventArgs)e).Parameter;
                // Forwards the tap with the recognizer as sender and the row's shift as data.
                AddNotesLinkLabelTappedEvent(sender, shiftSchedule);
            };
            addNotesTextLabel.GestureRecognizers.Add(addNotesTapGesture);

            var secondContainer = new StackLayout { Orientation = StackOrientation.Horizontal };
            secondContainer.VerticalOptions = LayoutOptions.FillAndExpand;
            secondContainer.HorizontalOptions = LayoutOptions.FillAndExpand;
            secondContainer.Margin = new Thickness(0, 0, 10, 0);

            secondContainer.Children.Add(positionLabel);
			// Only the notes link depends on this setting. The clock buttons in the time row are
			// added whatever its value.
			if (CachedData.Instance.CompanyConfig.MobileTimeclockEnabled)
			{
				secondContainer.Children.Add(addNotesTextLabel);
			}
			verticalContainer.Children.Add(secondContainer);

            Label locationNameLabel = new Label { TextColor = Color.Black, FontSize = Utils.GetFontSize(), FontAttributes = FontAttributes.Bold };
            locationNameLabel.SetBinding(Label.TextProperty, "EmployeeSchedule.LocationName");
            verticalContainer.Children.Add(locationNameLabel);


            // The position and short notes are bound to the row's shift, so each shows the note of
            // the row it is recycled into.
            if (CachedData.Instance.CompanyConfig.ShowPositionNoteToStaff)
            {
                Label positionNoteLabel = new Label
                {
                    FontSize = Utils.GetFontSize(),
                    FontAttributes = FontAttributes.Italic,
                    LineBreakMode = LineBreakMode.WordWrap,
                };
                // A null or empty note still produces the "(Position note)" prefix through the
                // format, so the label can show the prefix alone.
                positionNoteLabel.SetBinding(Label.TextProperty, "EmployeeSchedule.PositionNote", stringFormat: "(Position note) {0}");
                verticalContainer.Children.Add(positionNoteLabel);
            }

            Label shortNoteLabel = new Label
            {
                FontSize = Utils.GetFontSize(),
                FontAttributes = FontAttributes.Italic,
                LineBreakMode = LineBreakMode.WordWrap,
            };
            shortNoteLabel.SetBinding(Label.TextProperty, "EmployeeSchedule.Note");
            verticalContainer.Children.Add(shortNoteLabel);

            // Kept in a field so RefreshLongNotes can fill it after construction.
            _longNoteLabel = new Label
            {
                FontSize = Utils.GetFontSize(),
                FontAttributes = FontAttributes.Italic,
                LineBreakMode = LineBreakMode.WordWrap,
            };
            verticalContainer.Children.Add(_longNoteLabel);

            // Each note becomes its own italic label with the "(Day note) " prefix, added in list
            // order below the long-note label.
            if (_notes != null)
            {
                foreach (ScheduleNoteModel note in _notes)
                {
                    Label dayNoteLabel = new Label()
                    {
                        Text = "(Day note) " + note.Text,
                        FontSize = Utils.GetFontSize(),
                        FontAttributes = FontAttributes.Italic,
                        LineBreakMode = LineBreakMode.WordWrap,
                    };
                    verticalContainer.Children.Add(dayNoteLabel);
                }
            }

            return verticalContainer;
        }

        /// <summary>
        /// Stacks the Clock In, Clock Out and Add Notes buttons and a spinner in one
        /// AbsoluteLayout. Each button sends the bound shift through its own event.
        /// </summary>
        private StackLayout InitializeTimeClockView()
        {
            var clockedInButton = new CustomButton
            {
                Text = "Clock In",
                TextColor = App.BlueGreenBgColor,
                FontSize = Device.RuntimePlatform == Device.iOS ? Utils.GetFontSize() - 2 : Utils.GetFontSize() - 6,
                FontAttributes = FontAttributes.Bold,
                BorderWidth = 1,
                BorderColor = App.BlueGreenBgColor,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(10, 0, 10, 0)
            };
            clockedInButton.SetBinding(Button.CommandParameterProperty, ".");
            clockedInButton.Clicked += (sender, e) =>
            {
                // The shift comes from the button's CommandParameter, which is bound to the row's
                // context just above. Clock Out and Add Notes use the same pattern.
                var shiftSchedule = (EmployeeScheduleShift)((Button)sender).CommandParameter;
                ClockInButtonEvent(sender, shiftSchedule);
            };

            var clockedOutButton = new CustomButton
            {
                Text = "Clock Out",
                TextColor = App.BlueGreenBgColor,
                FontSize = Device.RuntimePlatform == Device.iOS ? Utils.GetFontSize() - 2 : Utils.GetFontSize() - 7,
                FontAttributes = FontAttributes.Bold,
                BorderWidth = 1,
                BackgroundColor = Color.White,
                BorderColor = App.BlueGreenBgColor,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(10, 0, 10, 0)
            };
            clockedOutButton.SetBinding(Button.CommandParameterProperty, ".");
            clockedOutButton.Clicked += (sender, e) =>
            {
                var shiftSchedule = (EmployeeScheduleShift)((Button)sender).CommandParameter;
                ClockOutButtonEvent(sender, shiftSchedule);
            };

            var addNoteButton = new CustomButton
            {
                Text = "Add Notes",
                TextColor = App.BlueGreenBgColor,
                FontSize = Device.RuntimePlatform == Device.iOS ? Utils.GetFontSize() - 2 : Utils.GetFontSize() - 6,
                FontAttributes = FontAttributes.Bold,
                BorderWidth = 1,
                BackgroundColor = Color.White,
                BorderColor = App.BlueGreenBgColor,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(10, -10, 10, -10)
            };
            addNoteButton.SetBinding(Button.CommandParameterProperty, ".");
            addNoteButton.Clicked += (sender, e) =>
            {
                var shiftSchedule = (EmployeeScheduleShift)((Button)sender).CommandParameter;
                AddNotesButtonTappedEvent(sender, shiftSchedule);
            };

            ActivityIndicator activityIndicator = new ActivityIndicator
            {
                Color = App.GrayBgColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            var layout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // With the flags set to All, the rectangle (0,0,1,1) is proportional, so each child
            // fills the whole layout. The four children overlap, and later additions draw over
            // earlier ones, which leaves the spinner on top.
            layout.Children.Add(clockedInButton, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            layout.Children.Add(clockedOutButton, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            layout.Children.Add(addNoteButton, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            layout.Children.Add(activityIndicator, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            var container = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start,
            };
            container.Children.Add(layout);
            return container;
        }

        /// <summary>
        /// Builds the date badge: the abbreviated weekday on a gray rounded band above the
        /// two-digit day, inside a silver-outlined frame.
        /// </summary>
        private ContentView CreateDateView()
        {
            var contentView = new ContentView()
            {
                HeightRequest = 100,
                WidthRequest = 90,
                VerticalOptions = LayoutOptions.Start,
                Padding = 0,
            };
            var verticalContainer = new StackLayout { Orientation = StackOrientation.Vertical };
            verticalContainer.HorizontalOptions = LayoutOptions.FillAndExpand;
            verticalContainer.HeightRequest = 100;
            verticalContainer.VerticalOptions = LayoutOptions.Start;
            // The stack asks for 30% of the display width, for example 120 on a 400-wide display.
            // This is more than the outer view's width request of 90.
            verticalContainer.WidthRequest = App.DisplaySettings.GetWidth() * 0.3;
            verticalContainer.Padding = 0;

            var dayOfWeekLabel = new CustomControls.Control.LabelWithRadius
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = Utils.GetFontSize()
            };

            // "ddd" gives the weekday abbreviation in the current culture, such as "Mon". "dd"
            // below gives a zero-padded day, so the 5th shows as "05".
            dayOfWeekLabel.SetBinding(Label.TextProperty, new Binding { Path = "StartDate", StringFormat = "{0:ddd}" });

            Label dateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Utils.GetFontSize() + 5,
                BackgroundColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding { Path = "StartDate", StringFormat = "{0:dd}" });

            verticalContainer.Children.Add(dayOfWeekLabel);
            verticalContainer.Children.Add(dateLabel);

            Frame border = new Frame
            {
                Content = verticalContainer,
                HeightRequest = 50,
                Padding = 0,
                Margin = new Thickness(10, 10, 10, 20),
                OutlineColor = Color.Silver,
                HasShadow = Device.RuntimePlatform == Device.Android ? true : false
            };

            contentView.Content = border;

            return contentView;
        }

        /// <summary>
        /// Creates the two confirmation buttons and wires their clicks to AcceptButtonEvent and
        /// RejectButtonEvent. Their text and colors are then changed through
        /// SetShiftConfirmationStatus.
        /// </summary>
        private void InitializeShiftConfirmationButtons()
        {
            ConfirmButton = new CustomButton
            {
                FontSize = Device.RuntimePlatform == Device.iOS ? Utils.GetFontSize() - 2 : Utils.GetFontSize() - 6,
                FontAttributes = FontAttributes.Bold,
                BorderWidth = 1,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = App.BlueGreenBgColor,
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(10, 0, 10, 0)
            };
            ConfirmButton.Clicked += (sender, e) =>
            {
                // The shift is cast from the button's CommandParameter. No binding for it is set
                // in this class, unlike the clock buttons, so the value is whatever was assigned
                // to the button.
                var parameter = (EmployeeScheduleShift)((Button)sender).CommandParameter;
                AcceptButtonEvent(sender, parameter);
            };

            RejectButton = new CustomButton
            {
                FontSize = Device.RuntimePlatform == Device.iOS ? Utils.GetFontSize() - 2 : Utils.GetFontSize() - 6,
                FontAttributes = FontAttributes.Bold,
                BorderWidth = 1,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                TextColor = App.BlueGreenBgColor,
                Padding = new Thickness(10, 0, 10, 0)
            };
            RejectButton.Clicked += (sender, e) =>
            {
                var parameter = (EmployeeScheduleShift)((Button)sender).CommandParameter;
                RejectButtonEvent(sender, parameter);
            };
        }

        /// <summary>
        /// Builds the confirmation row: confirm, then reject if allowed, then the spinner. The
        /// whole row is shown only when shift confirmation is enabled in user defaults at build
        /// time.
        /// </summary>
        private StackLayout InitializeShiftConfirmationLayout()
        {
            StackLayout layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 3,
                IsVisible = UserDefaultsManager.IsShiftConfirmationEnabled,
                Margin = new Thickness(0, 0, 0, 8)
            };

            shiftConfirmationActivityIndicator = new ActivityIndicator
            {
                Color = App.GrayBgColor,
                HeightRequest = 50,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = false,
                IsVisible = false
            };

            // Must run before the Add calls below, because it is what assigns ConfirmButton and
            // RejectButton.
            InitializeShiftConfirmationButtons();

            layout.Children.Add(ConfirmButton);
            // Leaving the reject button out of the layout still leaves the RejectButton field
            // usable, so SetShiftConfirmationStatus can recolor it either way.
            if (UserDefaultsManager.IsShiftRejectionAllowed)
            {
                layout.Children.Add(RejectButton);
            }
            layout.Children.Add(shiftConfirmationActivityIndicator);

            return layout;
        }

        /// <summary>
        /// Changes only the colors and not IsEnabled, so a "disabled" button still raises its
        /// click. An enabled button gets teal text on white; a disabled one gets white text on a
        /// teal fill.
        /// </summary>
        private void SetButtonEnable(CustomButton button, bool isEnable)
        {
            button.TextColor = isEnable ? App.BlueGreenBgColor : Color.White;
            button.BackgroundColor = isEnable ? Color.White : App.BlueGreenBgColor;
        }

        /// <summary>
        /// A Confirmed status fills the confirm button and leaves reject outlined. Rejected does
        /// the reverse, and any other status leaves both outlined.
        /// </summary>
        public void SetShiftConfirmationStatus(ShiftConfirmationStatus status)
        {
            SetButtonEnable(ConfirmButton, status != ShiftConfirmationStatus.Confirmed);
            SetButtonEnable(RejectButton, status != ShiftConfirmationStatus.Rejected);
        }

        /// <summary>
        /// Shows and runs the spinner together, or hides and stops it together, so the two states
        /// never differ.
        /// </summary>
        public void SetActivityIndicatorEnable(bool value)
        {
            shiftConfirmationActivityIndicator.IsVisible = value;
            shiftConfirmationActivityIndicator.IsRunning = value;
        }

        /// <summary>
        /// Fills and shows the long-note label only when the model has a long note, the shift is
        /// Confirmed and value is true. In every other case the label is left as it was and is not
        /// hidden.
        /// </summary>
        public void RefreshLongNotes(bool value)
        {
            if (_model.LongNote != null && _model.ConfirmationStatus == ShiftConfirmationStatus.Confirmed)
            {
                if (value)
                {
                    _longNoteLabel.Text = GetLongNoteText(_model.LongNote);
                    _longNoteLabel.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Prefixes the note with "(Long note) ". A null note becomes empty, so the result is the
        /// prefix alone.
        /// </summary>
        private string GetLongNoteText(string longNote)
        {
            string note = longNote != null ? longNote : "";
            return String.Format("(Long note) {0}", note);
        }

    }
}

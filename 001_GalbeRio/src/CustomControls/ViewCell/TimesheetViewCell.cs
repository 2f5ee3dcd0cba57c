/*
 * Shows one timesheet row as "start - end | employee name", with an optional lock icon and a
 * detail arrow, and forwards taps to the owning TimesheetsPage. The cell keeps four TimesheetEntry
 * references and passes all of them on when the row is selected. The constructor stores all four
 * before calling GetIsLocked, which reads them to decide whether the lock icon appears.
 */
using System;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using GalbeRio.Views;
using Xamarin.Forms;

namespace GalbeRio.CustomControls.ViewCell
{
    public class TimesheetViewCell : Xamarin.Forms.ViewCell
    {
        private StackLayout layout;

        private Page page;
        bool isApproved;

        TimesheetEntry staffEntry;
        TimesheetEntry model;
        TimesheetEntry publishedShiftEntry;
        TimesheetEntry timesheetWithTimeclocks;

        public TimesheetViewCell(Page page, TimesheetEntry model, TimesheetEntry staffEntry, TimesheetEntry publishedShiftEntry, TimesheetEntry timesheetWithTimeclocks)
        {
            this.page = page;
            this.model = model;
            this.staffEntry = staffEntry;
            this.publishedShiftEntry = publishedShiftEntry;
            this.timesheetWithTimeclocks = timesheetWithTimeclocks;

            layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 5, 10, 5),
                Spacing = 0,
            };

            // Reads model.StartTime directly, so model must not be null here. A null Employee
            // leaves the name part empty, for example "09:00 - 17:00 | ".
            var displayText = string.Format("{0} - {1} | {2}", Utils.GetTimeDisplayText(model.StartTime), Utils.GetTimeDisplayText(model.EndTime), model.Employee?.FullNameKnownAsWithSubcon);

            var label = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Text = displayText,
                FontSize = Utils.GetFontSize(),
                LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation
            };
            layout.Children.Add(label);

            // When locked, the lock icon is placed between the text and the detail arrow.
            if (GetIsLocked())
            {
                var lockImg = new Image
                {
                    Source = Common.Constants.ICON_LOCK_PATH,
                    HeightRequest = 10,
                    WidthRequest = 10,
                    Margin = new Thickness(0, 0, 10, 0),
                };

                layout.Children.Add(lockImg);
            }

            var image = new Image
            {
                HeightRequest = 12,
            };
            image.Source = ImageSource.FromFile("icon_detail.png");
            layout.Children.Add(image);

            // The recognizer sits on the whole layout, so a tap anywhere on the row selects it.
            var tapper = new TapGestureRecognizer();
            tapper.Tapped += OnSelected;
            layout.GestureRecognizers.Add(tapper);

            View = layout;
        }

        /// <summary>
        /// Casts page to TimesheetsPage, so the cell must be created with that page type.
        /// </summary>
        public void OnSelected(object sender, EventArgs args)
        {
            (page as TimesheetsPage).SelectTimesheet(1, isApproved, model, staffEntry, publishedShiftEntry, timesheetWithTimeclocks);
        }

        /// <summary>
        /// The first entry, in the order model, staffEntry, publishedShiftEntry,
        /// timesheetWithTimeclocks, that has a non-null IsLocked decides the result. For example,
        /// if model.IsLocked is null and staffEntry.IsLocked is false, the result is false even
        /// when a later entry is true. If every entry is null or has a null IsLocked, the result is
        /// false.
        /// </summary>
        private bool GetIsLocked()
        {
            if (model != null)
            {
                if (model.IsLocked != null)
                {
                    return (Boolean)model.IsLocked;
                }
            }

            if (staffEntry != null)
            {
                if (staffEntry.IsLocked != null)
                {
                    return (Boolean)staffEntry.IsLocked;
                }
            }

            if (publishedShiftEntry != null)
            {
                if (publishedShiftEntry.IsLocked != null)
                {
                    return (Boolean)publishedShiftEntry.IsLocked;
                }
            }

            if (timesheetWithTimeclocks != null)
            {
                if (timesheetWithTimeclocks.IsLocked != null)
                {
                    return (Boolean)timesheetWithTimeclocks.IsLocked;
                }
            }

            return false;
        }
    }
}

/*
 * Builds a one-row cell where the user edits a meal break in minutes, laid out as a caption, a
 * numeric entry seeded with breakMinutes and a "minutes" suffix. Each text change runs through the
 * entry's TextChanged handler, which drops an invalid last character, strips a leading zero,
 * clamps values above 120 to 120 and turns empty text into 0. The handler then writes the
 * resulting number to CachedData's actual break minutes. On an approved timesheet shown in
 * EmployeeTimeSheetPage, the handler also flags that page as changed.
 */
using System;
using Xamarin.Forms;
using GalbeRio.CustomControls.Control;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using GalbeRio.Views.Manager.Timesheets;

namespace GalbeRio.CustomControls.ViewCell
{
    public class BreakMinutesViewCell : Xamarin.Forms.ViewCell
    {

        StackLayout layout;
		
		TimesheetViewModel timesheetVM;

        public BreakMinutesViewCell(Page page, int breakMinutes, bool isApproved)
        {
			// The view model is built for the same page and is used here only for IsValidInput; it
			// also becomes the cell's binding context.
			this.BindingContext = timesheetVM = new TimesheetViewModel(page);

			layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            Label breakLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Utils.GetFontSize(),
                Text = "Meal Break:",
                Margin = new Thickness(15, 10, 0, 10)
            };
            layout.Children.Add(breakLabel);

            CustomEntry content = new CustomEntry
            { TextAlignment = CustomEntryTextAlignment.Right, HorizontalOptions = LayoutOptions.FillAndExpand, 
              VerticalOptions = LayoutOptions.FillAndExpand, FontSize = Utils.GetFontSize(), 
              Text = breakMinutes.ToString(), Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center };

			content.TextChanged += (sender, e) =>
			{

				// The page is matched by its runtime type name, so the cast below only runs when
				// the type really is EmployeeTimeSheetPage. Any edit, even one that is later
				// rejected, marks the page as changed.
				if (page.GetType().Name.Equals("EmployeeTimeSheetPage") & isApproved)
				{
					(page as EmployeeTimeSheetPage).HasMadeChanges = true;
				}

				string text = content.Text;
				// Each assignment to content.Text below raises TextChanged again, so every
				// corrected value passes back through this same handler.
				if (text.Length > 0)
				{
					if (!timesheetVM.IsValidInput(content.Text))
					{
						text = text.Remove(text.Length - 1);
						content.Text = text;

						// The text set above is applied, and the handler re-entered, only after this
						// handler returns, so the entry still holds the old text here. A text left
						// empty or still invalid caches zero until the re-entered handler corrects it.
						CachedData.Instance.SetCachedActualBreakMinutes(timesheetVM.IsValidInput(text) ? Convert.ToInt32(text) : 0);
						return;
					}

					int minutes = Convert.ToInt32(text);

					// Only one leading zero is removed, for example "05" becomes "5". The value
					// parsed above is unchanged, because leading zeros do not alter it.
					if(text.Length >= 2 && text.StartsWith("0"))
					{
						text = text.Substring(1,text.Length - 1);
						content.Text = text;

						// A text made only of zeros, such as "00", collapses to "0" and caches 0
						// at once.
						if(Convert.ToInt32(text) == 0){
							content.Text = "0";
							CachedData.Instance.SetCachedActualBreakMinutes(0);
							return;
						}
					}

					// For example, "150" is replaced by "120", and 120 is cached.
					if (minutes > 120)
					{
						content.Text = "120";
					}
                    
					// The value is re-read from the entry instead of reusing the parsed number, so
					// the clamped or stripped text decides what is cached.
					minutes = Convert.ToInt32(content.Text);
                    CachedData.Instance.SetCachedActualBreakMinutes(minutes);
                    return;
				} else {
					// Clearing the entry shows and caches 0 rather than leaving it blank.
					content.Text = "0";
                    CachedData.Instance.SetCachedActualBreakMinutes(0);
				}
				
           };
       


            layout.Children.Add(content);

            Label minutesLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Utils.GetFontSize(),
                Text = "minutes",
                Margin = new Thickness(0, 0, 15, 0),
            };

            // On each platform branch the three widths add up to the full display width: 0.42 +
            // 0.33 + 0.25 on iOS, 0.60 + 0.05 + 0.35 on Android screens wider than 720, and 0.60 +
            // 0.15 + 0.25 on other Android screens.
            if(Device.RuntimePlatform == "iOS")
            {
                breakLabel.WidthRequest = App.DisplaySettings.GetWidth() * 0.42;
				content.WidthRequest = App.DisplaySettings.GetWidth() * 0.33;
				minutesLabel.WidthRequest = App.DisplaySettings.GetWidth() * 0.25;
            }
            else
            {
                if (App.AndroidScreenWidth > 720)
				{
					breakLabel.WidthRequest = App.DisplaySettings.GetWidth() * 0.60;
					content.WidthRequest = App.DisplaySettings.GetWidth() * 0.05;
					minutesLabel.WidthRequest = App.DisplaySettings.GetWidth() * 0.35;
				} else {
					breakLabel.WidthRequest = App.DisplaySettings.GetWidth() * 0.60;
					content.WidthRequest = App.DisplaySettings.GetWidth() * 0.15;
					minutesLabel.WidthRequest = App.DisplaySettings.GetWidth() * 0.25;
				}
            }

            layout.Children.Add(minutesLabel);


            View = layout;
        }
    }
}

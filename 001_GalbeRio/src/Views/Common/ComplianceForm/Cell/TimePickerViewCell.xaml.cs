/*
 * Lets a compliance-form cell pick a time: tapping the text opens the picker, the today tap sets
 * the current time, and time changes update the view model's answer.
 */
using System;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using GalbeRio.ValueConverter.Compliance;
using GalbeRio.CustomControls;

namespace GalbeRio.Views.Common.ComplianceForm.Cell
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimePickerViewCell : BaseComplianceViewCell
    {

		public TimePickerViewCell()
		{
			InitializeComponent();
		}

		void OnTappedText(object sender, EventArgs e)
		{
			customTimePicker.Focus();
		}

		void OnTappedToday(object sender, EventArgs e)
		{
			// Uses the device's local time of day, dropping the date part.
			customTimePicker.Time = DateTime.Now.TimeOfDay;
		}

		void TimePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				// Falls back to the parent view's context when the cell has none; any other
				// context type yields null and is skipped.
				var viewModel = (BindingContext ?? ParentView.BindingContext) as TimePickerCellViewModel;
				if (viewModel != null)
				{
					viewModel.UpdateAnswer();
				}
			}
			catch (Exception) { }
		}
    }
}

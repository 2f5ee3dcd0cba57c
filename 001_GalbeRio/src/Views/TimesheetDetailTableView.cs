/*
 * Builds a form-style table for entering one timesheet entry, with each row's control bound to a
 * property of the supplied view model. The constructor adds rows in a fixed order: a type picker
 * when no id is given, then staff, site, a position row when the company config allows site
 * positions, start and end times, meal break and a notes editor. The pickers are filled from the
 * view model as they are built. Changing the type picker shows or hides the position row according
 * to the chosen entry type's category.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views
{
	public class TimesheetDetailTableView: FormTableView
	{
		TimesheetInfoViewModel timesheetInfoVm;
		/// <summary>
		/// Employees last loaded for the staff picker, in the same order as its items after any
		/// placeholder.
		/// </summary>
		List<UserModel> employees;
		CustomPickerControl staffPickerView;
		CustomPickerControl positionPickerView;
		/// <summary>
		/// Location whose employees and sites fill the staff and site pickers.
		/// </summary>
		int _locationId;

		/// <summary>
		/// Null unless AllowSitePositions was set at construction; it is kept so the row can be
		/// removed and later reinserted.
		/// </summary>
		private readonly ViewCell _positionPickerViewCell;
		/// <summary>
		/// Tracks whether the position row is in the section, so it is not inserted twice.
		/// </summary>
		private bool _isPositionPickerShown;
		private readonly TableSection _tableSection;

		public TimesheetDetailTableView(DateTime selectedDate, TimesheetInfoViewModel viewModel, int? id, int locationId)
		{
			this._locationId = locationId;
			// The binding context is set before any row is built, so the binding paths used by the
			// pickers resolve against this view model.
			BindingContext = timesheetInfoVm = viewModel;
			BackgroundColor = Color.White;
			Intent = TableIntent.Form;
			HasUnevenRows = true;

			_tableSection = new TableSection
			{
			};

			if (!id.HasValue)
			{
				_tableSection.Add(new PickerViewCell
				{
					Label = "Type:",
					Picker = GetPickerView("type")
				});
			}

			_tableSection.Add(new PickerViewCell
			{
				Label = "Staff:",
				Picker = GetPickerView("staff")
			});

			_tableSection.Add(new PickerViewCell
			{
				Label = "Site:",
				Picker = GetPickerView("position")
			});

			if (CachedData.Instance.CompanyConfig.AllowSitePositions)
			{
				// Added straight after the site row, so it lands at index 3 when a type row
				// exists, which is the slot TogglePositionPickerCell reinserts it at.
				_positionPickerViewCell = GetPositionViewCell();
				_tableSection.Add(_positionPickerViewCell);
				_isPositionPickerShown = true;
			}

			// Defaults to 09:00 on the selected date, and End Time to 17:30; GetTimePicker writes
			// these values into the view model, replacing any times it already held.
			_tableSection.Add(new PickerViewCell
			{
				Label = "Start Time:",
				Picker = GetTimePicker(new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, 09, 00, 00), true)
			});

			_tableSection.Add(new PickerViewCell
			{
				Label = "End Time:",
				Picker = GetTimePicker(new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, 17, 30, 00), false)
			});

			_tableSection.Add(new PickerViewCell
			{
				Label = "Meal Break:",
				Picker = GetBreakMinutesPickerView()
			});

			var timesheetNoteViewCell = new CustomControls.ViewCell.TimesheetNoteViewCell("")
			{
				Height = 190,
			};
			// Notes are pushed to the view model on every edit rather than through a binding.
			timesheetNoteViewCell.NoteEditor.TextChanged += (sender, e) => 
			{
				viewModel.Notes = e.NewTextValue;
			};
			_tableSection.Add(timesheetNoteViewCell);

			var root = new TableRoot
			{
				_tableSection,
			};

			Root = root;
		}

		#region Private Methods
		/// <summary>
		/// Only the time of day is kept from the date. On Android the width is 15% of the display
		/// width when AndroidScreenWidth exceeds 720, and 25% otherwise; other platforms use 55%,
		/// e.g. 400 wide gives 220.
		/// </summary>
		private CustomTimePickerControl GetTimePicker(DateTime date, bool isStartTime)
		{
			var time = new TimeSpan(date.Hour, date.Minute, date.Second);

			double widthPercentage = 0;

			if (App.AndroidScreenWidth > 720)
			{
				widthPercentage = 0.15;
			}
			else
			{
				widthPercentage = 0.25;
			}

			var widthRequest = Device.RuntimePlatform == Device.Android ?
				App.DisplaySettings.GetWidth() * widthPercentage : App.DisplaySettings.GetWidth() * 0.55;

			var timeControl2 = new CustomTimePickerControl
			{
				WidthRequest = widthRequest,
			};

			// The view model value is set before the two-way binding, so the control opens on the
			// default time.
			if (isStartTime)
			{
				timesheetInfoVm.SelectedStartTime = time;
			} 
			else
			{
				timesheetInfoVm.SelectedEndTime = time;
			}

			timeControl2.SetBinding(TimePicker.TimeProperty, isStartTime? "SelectedStartTime" : "SelectedEndTime", BindingMode.TwoWay);
			return timeControl2;
		}


		/// <summary>
		/// The key chooses which list fills the picker and which index property it binds to; any
		/// other key returns an empty, unbound picker.
		/// </summary>
		private CustomPickerControl GetPickerView(string key)
		{
			double widthPercentage = 0;

			if (App.AndroidScreenWidth > 720)
			{
				widthPercentage = 0.15;
			}
			else
			{
				widthPercentage = 0.25;
			}

			var widthRequest = Device.RuntimePlatform == Device.Android ?
				App.DisplaySettings.GetWidth() * widthPercentage : App.DisplaySettings.GetWidth() * 0.55;

			var pickerView = new CustomPickerControl
			{
				HorizontalOptions = LayoutOptions.End,
				WidthRequest = widthRequest,
			};

			if (key == "staff")
			{
				// The field is stored before loading, because LoadEmployeesData fills
				// staffPickerView.
				staffPickerView = pickerView;
				LoadEmployeesData(_locationId);

				pickerView.SetBinding(Picker.SelectedIndexProperty, "SelectedStaffIndex");
			}
			else if (key == "position")
			{
				positionPickerView = pickerView;
				LoadCustomerSites();

				pickerView.SetBinding(Picker.SelectedIndexProperty, "SelectedPositionIndex");
			}
			else if (key == "type")
			{
				var typeList = CachedData.Instance.TimesheetEntryTypes;
				foreach (var entryType in typeList)
				{
					pickerView.Items.Add(entryType.Description.ToString());
				}

				pickerView.SelectedIndex = 0;
				pickerView.SetBinding(Picker.SelectedIndexProperty, "SelectedTypeIndex");

				pickerView.SelectedIndexChanged += (sender, args) => 
				{
					if (!CachedData.Instance.CompanyConfig.AllowSitePositions)
						return;
					
					var entryTypeCount = typeList.Count;
					// With a single entry type, index 0 is used whatever the picker reports.
					var selectedIndex = entryTypeCount == 1 ? 0 : pickerView.SelectedIndex;
					var entryType = typeList[selectedIndex];

					if (_positionPickerViewCell == null)
						return;

					// The position row is shown only for the Work category and hidden for any
					// other category.
					var isShow = entryType.Category == TimeSheetEntryTypeCategory.Work ? true : false;	
					TogglePositionPickerCell(isShow);
				};
			}

			return pickerView;
		}

		/// <summary>
		/// A placeholder is added only when there are two or more employees. With three employees,
		/// index 0 is the placeholder and index 1 is the first employee; with one employee, index 0
		/// is that employee.
		/// </summary>
		void LoadEmployeesData(int locationId)
		{
			employees = timesheetInfoVm.GetEmployeeShiftsByLocationId(locationId);

			staffPickerView.Items.Clear();

			if (employees.Count > 1)
			{
				staffPickerView.Items.Add("-- Select Staff --");
			}

			foreach (var model in employees)
			{
				staffPickerView.Items.Add(model.SelectionDisplayText);
			}

			staffPickerView.SelectedIndex = 0;
		}

		/// <summary>
		/// Follows the same placeholder rule as the staff list, and does nothing until the site
		/// picker exists.
		/// </summary>
		void LoadCustomerSites()
		{
			if (positionPickerView == null)
				return;
			
			var positions = GetEmployeePositions();

			positionPickerView.Items.Clear();

			if (positions.Count > 1)
			{
				positionPickerView.Items.Add("-- Select Site --");
			}

			foreach (var position in positions)
			{
				positionPickerView.Items.Add(position.Name);
			}

			positionPickerView.SelectedIndex = 0;
		}

		List<PositionModel> GetEmployeePositions()
		{
			return timesheetInfoVm.GetLocationEmployeePositions(_locationId);
		}

		CustomPickerControl GetBreakMinutesPickerView()
		{
			double widthPercentage = 0;

			if (App.AndroidScreenWidth > 720)
			{
				widthPercentage = 0.15;
			}
			else
			{
				widthPercentage = 0.25;
			}

			var widthRequest = Device.RuntimePlatform == Device.Android ?
				App.DisplaySettings.GetWidth() * widthPercentage : App.DisplaySettings.GetWidth() * 0.55;

			var pickerView = new CustomPickerControl
			{
				HorizontalOptions = LayoutOptions.End,
				WidthRequest = widthRequest,
			};
				
			// Each option is shown with a unit, e.g. 30 becomes "30 minutes"; the binding is
			// applied after the items are added.
			var breakMinutes = timesheetInfoVm.GetBreakMinutesOptions();
			foreach (var minute in breakMinutes)
			{
				pickerView.Items.Add($"{minute} minutes");
			}
			
			pickerView.SelectedIndex = 0;
			pickerView.SetBinding(Picker.SelectedIndexProperty, "SelectedBreakMinsIndex");

			return pickerView;
		}

		/// <summary>
		/// The position row is a label rather than a picker. A tap invokes the view model's handler
		/// with null sender and arguments, and the label displays SelectedSitePositionDisplayText.
		/// </summary>
		ViewCell GetPositionViewCell()
		{
			var tapGesture = new TapGestureRecognizer
			{
				NumberOfTapsRequired = 1
			};
			tapGesture.Tapped += (sender, args) => 
			{
				timesheetInfoVm.PositionSelectionTappedEventHandler?.Invoke(null, null);
			};

			var positionNameLabel = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.Center,
				FontSize = Device.RuntimePlatform == Device.Android ? 18 : 17,
			};
			positionNameLabel.SetBinding(Label.TextProperty, "SelectedSitePositionDisplayText");

			var viewCell = new ViewCell
			{
				View = new StackLayout
				{
					Padding = new Thickness(15, 5),
					HeightRequest = 36,
					Orientation = StackOrientation.Horizontal,

					Children =
					{
						new Label
						{
							Text = "Position:",
							HorizontalOptions = LayoutOptions.Start,
							VerticalOptions = LayoutOptions.Center,
							FontSize = Utils.GetFontSize()
						},
						positionNameLabel,
					},
					GestureRecognizers =
					{
						tapGesture,
					}
				}
			};

			return viewCell;
		}

		void TogglePositionPickerCell(bool isShow)
		{
			if (_positionPickerViewCell.Parent == null)
				return;
			
			if (_tableSection == null)
				return;
			
			// The section is changed on the main thread. Showing inserts at index 3, after type,
			// staff and site. Hiding also clears SelectedSitePosition, so a hidden position is not
			// kept with the entry.
			Device.BeginInvokeOnMainThread(() => 
			{
				if (isShow && !_isPositionPickerShown)
				{
					_tableSection.Insert(3, _positionPickerViewCell);
					_isPositionPickerShown = true;

				} else if (!isShow)
				{
					_tableSection.Remove(_positionPickerViewCell);
					_isPositionPickerShown = false;
					timesheetInfoVm.SelectedSitePosition = null;
				}
			});
		}
		#endregion

	}
}

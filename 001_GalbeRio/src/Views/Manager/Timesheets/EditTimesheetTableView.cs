/*
 * Builds a two-section table form for editing one timesheet entry: read-only staff, site and
 * optional position rows, a type picker, start and end time pickers, a break-minutes cell and a
 * notes cell. The time pickers are two-way bound to the view model's SelectedStartTime and
 * SelectedEndTime, while the type picker writes the chosen entry type Id into the cached timesheet
 * entry. For an approved entry shown on an EmployeeTimeSheetPage, edits set that page's
 * HasMadeChanges flag, and the first Time change of each picker is ignored. reloadNotes rebuilds
 * the notes cell from the model and resizes the cell to fit its content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomControls.ViewCell;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using System.Text.RegularExpressions;

namespace GalbeRio.Views.Manager.Timesheets
{
    public class EditTimesheetTableView : FormTableView
    {
        /// <summary>
        /// The entry being edited; reloadNotes replaces a null TimeSheetNotes list on it with an
        /// empty one.
        /// </summary>
        private TimesheetEntry model;
        private TimesheetViewModel timesheetVm;
        private Page page;
        /// <summary>
        /// Each flag stays true until its picker raises its first Time change, which is then
        /// swallowed; they are per instance, so this happens once per picker.
        /// </summary>
        private bool isInitLoadStart = true, isInitialLoadEnd = true;
        /// <summary>
        /// Snapshots of the starting times taken in GetTimePicker, compared against later Time
        /// changes to decide whether anything really changed.
        /// </summary>
        private TimeSpan initStartTime, initEndTime;

        StackLayout mainNotesLayout;
        ViewCell noteCell;
        /// <summary>
        /// Created once here, so every Add Note tap pushes this same page instance.
        /// </summary>
        public AddTimesheetNotesPage addNotesPage;
        /// <summary>
        /// Handed to every EditTimesheetNotesPage opened from a note row; it may be null.
        /// </summary>
        private IEditTimeSheetNotePage editTimeSheetNotePageDelegate = null;

        public EditTimesheetTableView(Page _page, TimesheetEntry model, TimesheetViewModel timesheetVm, IEditTimeSheetNotePage editTimeSheetNotePagedelegate = null)
        {
            addNotesPage = new AddTimesheetNotesPage();
            page = _page;
            editTimeSheetNotePageDelegate = editTimeSheetNotePagedelegate;
            BackgroundColor = Color.White;
            Intent = TableIntent.Data;

            // timesheetVm must be assigned before the sections are built, because GetTimePicker
            // writes SelectedStartTime and SelectedEndTime on it and binds the pickers to those
            // properties.
            BindingContext = this.timesheetVm = timesheetVm;

            // model must be set before section1 is built, since GetPickerView reads
            // model.TimesheetEntryType to choose the initial selection.
            this.model = model;
            HasUnevenRows = true;

            var section1 = new TableSection
            {
                new EditTimesheetViewCell("Staff:", $"{model.EmployeeFirst} {model.EmployeeLast}"),
                new EditTimesheetViewCell("Site:", $"{model.PositionName}"),
            };

            // The Position row appears only when the company config allows site positions.
            if (CachedData.Instance.CompanyConfig.AllowSitePositions)
                section1.Add(new EditTimesheetViewCell("Position:", $"{model.SitePositionName}"));
            section1.Add(new PickerViewCell { Label = "Type:", Picker = GetPickerView("type") });

            var section2 = new TableSection
            {
                new PickerViewCell
                {
                    // The label carries only the date; the picker edits the time of day, so the
                    // date is not changeable here.
                    Label = $"Start Time: {model.StartTime.ToString("yyyy-MM-dd")}",
                    Picker = GetTimePicker(model.StartTime, true)
                },
                new PickerViewCell
                {
                    Label = $"End Time: {model.EndTime.ToString("yyyy-MM-dd")}",
                    Picker = GetTimePicker(model.EndTime, false)
                }
            };

            // The break cell gets the page and the approved flag.
            section2.Add(new BreakMinutesViewCell(page, model.BreakMinutes, model.Approved));
            // noteCell and mainNotesLayout must exist before reloadNotes runs, because it fills
            // the layout and sizes the cell.
            noteCell = new ViewCell();
            mainNotesLayout = new StackLayout
            {
                Padding = new Thickness(15, 8, 15, 8),
                Spacing = 6,
                Orientation = StackOrientation.Vertical,
            };
            reloadNotes();
            section2.Add(noteCell);


            var root = new TableRoot();


            root.Add(section1);
            root.Add(section2);

            Root = root;
        }


        /// <summary>
        /// Rebuilds the notes list from model.TimeSheetNotes on each call: header row first, then
        /// one bordered row per matching note, then the cell is resized and its view reassigned.
        /// </summary>
        public void reloadNotes()
        {

            mainNotesLayout.Children.Clear();
            mainNotesLayout.Children.Add(IntializeNoteHeaderlayout());
            mainNotesLayout.SizeChanged += Layout_SizeChanged;
            if (model.TimeSheetNotes == null)
            {
                model.TimeSheetNotes = new List<TimeSheetNote>();
            }
            
            
            // Only notes whose Source is WebManagerTimeSheet or MobileApproveTimeSheet and whose
            // CreatedBy is the current user's employee id are shown; other notes stay in the model
            // untouched, and list order is kept.
            foreach (TimeSheetNote tNotes in model.TimeSheetNotes.Where(t => (t.Source == TimeSheetNoteSource.WebManagerTimeSheet || t.Source == TimeSheetNoteSource.MobileApproveTimeSheet) && t.CreatedBy == UserDefaultsManager.CurrentUserEmployeeId).ToList())
            {
                mainNotesLayout.Children.Add(InitializeNotesLayout(tNotes));
            }
            


            // The resize is posted to the main thread, so the measurement runs after this method
            // has finished.
            resizeNoteCell();
            noteCell.View = mainNotesLayout;

        }

        /// <summary>
        /// Header row with the Notes label in a star column and the Add Note link in an auto
        /// column, so the link keeps its natural width at the right edge.
        /// </summary>
        Grid IntializeNoteHeaderlayout()
        {
            var noteLabel = new Label { Text = "Notes", FontSize = Utils.GetFontSize(), LineBreakMode = LineBreakMode.TailTruncation };

           
            CustomLabel clckAddNote = new CustomLabel { IsUnderlined = true, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.Center, FontSize = Utils.GetFontSize() - 3, Text = "Add Note", TextColor = Color.Blue };
            var tapGestureRecognizer3 = new TapGestureRecognizer();
            tapGestureRecognizer3.Tapped += (sender, e) =>
            {
                
               
                // The push is not awaited; the tap handler returns at once.
                Navigation.PushAsync(addNotesPage);
            };
            clckAddNote.GestureRecognizers.Add(tapGestureRecognizer3);
           

           
            var noteHeaderlayout = new Grid
            {
                Margin = new Thickness(4, 4, 4, 4),

                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = GridLength.Star},
                    new ColumnDefinition{ Width = GridLength.Auto},
                },
                RowDefinitions =
                {
                       new RowDefinition { Height = GridLength.Auto },
                }
            };


            Grid.SetColumn(noteLabel, 0);
            Grid.SetRow(noteLabel, 0);
            Grid.SetColumn(clckAddNote, 1);
            Grid.SetRow(clckAddNote, 0);
            noteHeaderlayout.Children.Add(noteLabel);
            noteHeaderlayout.Children.Add(clckAddNote);
            return noteHeaderlayout;
        }

        /// <summary>
        /// Keeps the cell height in step with the layout whenever its size changes.
        /// </summary>
        void Layout_SizeChanged(object sender, EventArgs e)
        {
            resizeNoteCell();
            
        }

        /// <summary>
        /// Before the first layout pass Width is not positive, so the layout is measured with
        /// unlimited width instead.
        /// </summary>
        void resizeNoteCell()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
               // The cell height follows the height the layout requests for its content at its
               // current width. It is posted to the main thread because SizeChanged can fire
               // during layout.
               noteCell.Height = mainNotesLayout.Measure(mainNotesLayout.Width > 0 ? mainNotesLayout.Width : double.PositiveInfinity, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
            });
        }

        /// <summary>
        /// Builds one note row: the note text in a star column and an Edit Note link in an auto
        /// column, wrapped in a black rounded box.
        /// </summary>
        public View InitializeNotesLayout(TimeSheetNote timeSheetNote)
        {
            var lblNote = new Label
            {
                Text = $"{timeSheetNote.Note}",
                FontSize = Utils.GetFontSize(),
                Margin = new Thickness(8, 0, 8, 0),
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center
            };

            // The fixed width of 60 keeps the link column the same size on every note row.
            CustomLabel clckEditNote = new CustomLabel { TextColor = Color.Blue, IsUnderlined = true, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.Center, FontSize = Utils.GetFontSize() - 3, Text = "Edit Note", WidthRequest = 60 };
            var tapGestureRecognizer3 = new TapGestureRecognizer();
            tapGestureRecognizer3.Tapped += (sender, e) =>
            {
                // A new edit page is created on each tap, holding this note and the shared
                // delegate.
                Navigation.PushAsync(new EditTimesheetNotesPage(timeSheetNote, editTimeSheetNotePageDelegate));
            };
            clckEditNote.GestureRecognizers.Add(tapGestureRecognizer3);
            var layout = new Grid
            {
                Margin = new Thickness(4, 4, 4, 4),

                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = GridLength.Star},
                    new ColumnDefinition{ Width = GridLength.Auto},
                },
                RowDefinitions =
                {
                       new RowDefinition { Height = GridLength.Auto },
                }
            };
            Grid.SetColumn(lblNote, 0);
            Grid.SetRow(lblNote, 0);
            Grid.SetColumn(clckEditNote, 1);
            Grid.SetRow(clckEditNote, 0);
            layout.Children.Add(lblNote);
            layout.Children.Add(clckEditNote);

            var outerline = new XFShapeView.ShapeView
            {
                ShapeType = XFShapeView.ShapeType.Box,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BorderColor = Color.Black,
                BorderWidth = 1,
                Content = layout,
                Padding = new Thickness(4, 4, 4, 4)
            };

            return outerline;
        }

        /// <summary>
        /// Inserts a space before each uppercase ASCII letter and trims the leading one, e.g.
        /// "OverTime" becomes " Over Time", then "Over Time"; "ABC" becomes "A B C".
        /// </summary>
        public string SplitCamelCase(string input)
        {
            return Regex.Replace(input, "([A-Z])", " $1").Trim();
        }

        /// <summary>
        /// Width on Android is 15% of the display width when AndroidScreenWidth exceeds 720,
        /// otherwise 25%; other platforms use 55%. For a 400-wide display on a narrow Android
        /// screen that is 400 × 0.25 = 100.
        /// </summary>
        CustomPickerControl GetPickerView(string key)
        {
            double percentage = 0;
            if (App.AndroidScreenWidth > 720)
            {
                percentage = 0.15;
            }
            else
            {
                percentage = 0.25;
            }
            double width= Device.RuntimePlatform == "Android"?App.DisplaySettings.GetWidth() * percentage: App.DisplaySettings.GetWidth() * 0.55;
            var pickerView = new CustomPickerControl { HorizontalOptions = LayoutOptions.End, WidthRequest = width};

            // Items are added in list order, so a picker index equals the index in entryTypeList;
            // both the initial selection and the change handler rely on this.
            List<TimesheetEntryType> entryTypeList = CachedData.Instance.TimesheetEntryTypes;
            foreach (var entryType in entryTypeList)
            {
                string title =SplitCamelCase(entryType.Description.ToString());
                pickerView.Items.Add(title);
            }


            // Only the "type" key gets an initial selection and a change handler; any other key
            // returns a list with nothing selected.
            if (key.Equals("type"))
            {
                // When no entry type has the model's Id, the first item is selected.
                TimesheetEntryType entryType = entryTypeList.Where(t => t.Id == model.TimesheetEntryType).FirstOrDefault();
                if (entryType == null)
                {
                    pickerView.SelectedIndex = 0;
                }
                else {
                    pickerView.SelectedIndex = entryTypeList.IndexOf(entryType);
                }
                
                // Subscribed after the initial SelectedIndex is set, so setting the starting value
                // does not run this handler.
                pickerView.SelectedIndexChanged += (sender, e) =>
                {

                    // The page is matched by its runtime type name before it is cast.
                    if (page.GetType().Name.Equals("EmployeeTimeSheetPage") && model.Approved)
                    {
                        (page as EmployeeTimeSheetPage).HasMadeChanges = true;
                    }

                    // The stored type is the Id of the entry type at the picker index.
                    // The value goes to the cached entry, not to model.
                    CachedData.Instance.GetCachedTimesheetEntry().TimesheetEntryType = entryTypeList[pickerView.SelectedIndex].Id;
                };
            }



            return pickerView;
        }

        /// <summary>
        /// Only hour, minute and second are kept, so 09:30:15 on any date becomes the TimeSpan
        /// 09:30:15; the date is dropped.
        /// </summary>
        CustomTimePickerControl GetTimePicker(DateTime date, bool isStartTime)
        {
            var btnTime = new TimeSpan(date.Hour, date.Minute, date.Second);
            CustomTimePickerControl picker =  new CustomTimePickerControl();
            double percentage = 0;
            if (App.AndroidScreenWidth > 720)
            {
                percentage = 0.15;
            }
            else
            {
                percentage = 0.25;
            }


            double width = Device.RuntimePlatform == "Android" ? App.DisplaySettings.GetWidth() * percentage : App.DisplaySettings.GetWidth() * 0.55;

            // This replaces the instance created above; only this one is configured and returned.
            picker = new CustomTimePickerControl {WidthRequest = width };

            picker.Time = new TimeSpan(date.Hour, date.Minute, date.Second);

            // Seeds the view model property the picker will bind to and records the starting time
            // for the later change check.
            if (isStartTime)
            {
                timesheetVm.SelectedStartTime = btnTime;
                initStartTime = picker.Time;
            }
            else
            {
                timesheetVm.SelectedEndTime = btnTime;
                initEndTime = picker.Time;
            }

            picker.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName.Equals("Time"))
                {
                    if (isStartTime)
                    { 
                        if (isInitLoadStart)
                        {
                            isInitLoadStart = false;
                            return;
                        }

                        // An approved entry on an EmployeeTimeSheetPage is marked changed only
                        // when the time differs from the starting snapshot.
                        if (picker.Time != initStartTime && page.GetType().Name.Equals("EmployeeTimeSheetPage") && model.Approved)
                        {
                            (page as EmployeeTimeSheetPage).HasMadeChanges = true;
                            return;
                        }
                    }
                    else {
                        if (isInitialLoadEnd) {
                            isInitialLoadEnd = false;
                            return;
                        }

                        if (picker.Time != initEndTime && page.GetType().Name.Equals("EmployeeTimeSheetPage") && model.Approved)
                        {
                            (page as EmployeeTimeSheetPage).HasMadeChanges = true;
                        }
                    }
                }
            };

            // With TwoWay mode, picker edits write back to the view model's SelectedStartTime or
            // SelectedEndTime.
            picker.SetBinding(TimePicker.TimeProperty, isStartTime ? "SelectedStartTime" : "SelectedEndTime", BindingMode.TwoWay);

            return picker;
        }

        public void DeleteButtonDidTapped(TimeSheetNote timeSheetNote)
        {
            
        }
    }
}

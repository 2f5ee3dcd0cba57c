/*
 * Edits an existing EmployeeTimesheetModel: the form starts from its times, break, entry type and
 * the employee's own note. SaveTimesheetCommand sends a new model that keeps the stored id, shift,
 * site and position and takes the type, note, times and break from the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.StaffTimeSheet;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.SubmitEmployeeTimeSheet.ViewModel
{
    /// <summary>
    /// Changes the times, break, type and note of a submitted timesheet entry; its site and
    /// position stay as submitted.
    /// </summary>
    public class EditTimesheetViewModel : TimesheetFormViewModel
    {
        readonly EmployeeTimesheetModel _employeeTimesheetModel;

        public EventHandler PopEditPage;

        /// <summary>
        /// Keeps the entry's stored day; only the times change.
        /// </summary>
        public override DateTime Date => _employeeTimesheetModel.StartTime.Date;

        /// <summary>
        /// The stored name, or the shift's name when the entry has none; null if both are missing.
        /// </summary>
        public string LocationName => _employeeTimesheetModel.LocationName ?? EmployeeShiftModel?.LocationName;

        public string PositionName => _employeeTimesheetModel.PositionName ?? EmployeeShiftModel?.PositionName;

        public EditTimesheetViewModel(EmployeeTimesheetModel employeeTimesheetModel, EmployeeShiftModel employeeShiftModel, IDialogService dialogService,
                                      ILocationsService locationsService, ICompanyService companyService, ITimesheetService timesheetService)
            : base(employeeShiftModel, employeeTimesheetModel.StartTime, employeeTimesheetModel.EndTime, employeeTimesheetModel.BreakMinutes, dialogService, timesheetService)
        {
            _employeeTimesheetModel = employeeTimesheetModel;

            // Falls back to the first cached type when the stored type is not in the list.
            SelectedTimesheetEntryType = TimesheetEntryTypes.FirstOrDefault(t => t.Id == employeeTimesheetModel.EntryTypeId) ?? TimesheetEntryTypes.FirstOrDefault();
            Notes = employeeTimesheetModel.GetUserNotesDisplay;
            Initialize();
        }

        /// <summary>
        /// Saving is offered once the page has attached its handlers.
        /// </summary>
        async void Initialize()
        {
            await Task.Yield();
            ShowSaveToolbarButton?.Invoke(this, EventArgs.Empty);
        }

        public ICommand SaveTimesheetCommand => new Command(async () =>
        {
            if (IsBusy)
            {
                return;
            }
            // Carrying the stored Id lets the same call that creates entries update this one.
            var timesheet = new EmployeeTimesheetModel
            {
                Id = _employeeTimesheetModel.Id,
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                PublishedShiftId = _employeeTimesheetModel.PublishedShiftId,
                LocationId = _employeeTimesheetModel.LocationId,
                PositionId = _employeeTimesheetModel.PositionId,
                SitePositionId = _employeeTimesheetModel.SitePositionId,
                EntryTypeId = SelectedTimesheetEntryType?.Id ?? _employeeTimesheetModel.EntryTypeId
            };
            // The employee's own note is changed in place; typed text becomes a new note only
            // when there is none.
            var note = _employeeTimesheetModel.GetUserNotes;
            if (note != null)
            {
                // Clearing the text empties the existing note instead of removing it.
                note.Note = Notes ?? string.Empty;
            }
            timesheet.TimeSheetNote = note ?? NewNote();

            await SaveTimesheet(timesheet, Constants.ALERTVIEW_TIMESHEET_SUCCESS_EDIT, PopEditPage);
        });
    }
}

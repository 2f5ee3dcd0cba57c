/*
 * Provides the page for editing an existing timesheet entry and its notes. It wraps an
 * EditTimesheetTableView, passes itself in as the handler for note edits and deletes, and wires
 * the add-notes button. Each note change mutates model.TimeSheetNotes in place, pops the note
 * page, and then reloads the table's notes on the main thread.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Manager.Timesheets
{
    public class EditTimesheetPage : CustomContentPage, IEditTimeSheetNotePage
    {
        TimesheetViewModel timesheetVm;
        EditTimesheetTableView tableView;
        Page page;
        TimesheetEntry model;

        public EditTimesheetPage(Page page, TimesheetEntry model)
        {
            BindingContext = timesheetVm = new TimesheetViewModel(this);

            this.page = page;
            this.model = model;

            Title = "Edit Timesheet";
            // The table receives both the calling page and this page, so note rows can call back
            // into DeleteButtonDidTapped and SaveButtonDidTapped.
            tableView = new EditTimesheetTableView(page, model, timesheetVm, this);
            Content = new ScrollView()
            {
                Content = tableView
            };

            // Blank note text leaves the add-notes page open and adds nothing.
            tableView.addNotesPage.addNotesButton.Clicked += (object sender, EventArgs e) => {
                if (string.IsNullOrEmpty(tableView.addNotesPage.notesTextView.Text))
                {
                    return;
                }

                Navigation.PopAsync();
                // A new note is tagged as coming from mobile approval and carries the current
                // employee's id; its entry id falls back to 0 when the model has no Id.
                model.TimeSheetNotes.Add(new TimeSheetNote()
                {
                    Note = tableView.addNotesPage.notesTextView.Text,
                    Source = TimeSheetNoteSource.MobileApproveTimeSheet,
                    CreatedBy = UserDefaultsManager.CurrentUserEmployeeId,
                    TimeSheetEntryID = model.Id ?? 0
                });

                // The text box is cleared because the same add-notes page instance is reused for
                // the next note.
                tableView.addNotesPage.notesTextView.Text = "";

                Device.BeginInvokeOnMainThread(() =>
                {
                    tableView.reloadNotes();
                });
            };
        }

        public void DeleteButtonDidTapped(TimeSheetNote timeSheetNote)
        {
            Navigation.PopAsync();
            model.TimeSheetNotes.Remove(timeSheetNote);

            Device.BeginInvokeOnMainThread(() =>
            {
                tableView.reloadNotes();
            });
        }

        public void SaveButtonDidTapped(TimeSheetNote timeSheetNote, string text)
        {
            Navigation.PopAsync();

            // Saving an emptied note removes it instead of keeping a blank entry.
            if (text.Length == 0)
            {
                model.TimeSheetNotes.Remove(timeSheetNote);
            }
            else
            {
                timeSheetNote.Note = text;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                tableView.reloadNotes();
            });
        }
    }
}

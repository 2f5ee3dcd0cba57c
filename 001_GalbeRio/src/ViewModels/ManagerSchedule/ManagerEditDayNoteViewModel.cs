/*
 * Edits or deletes an existing schedule day note shown in a modal. The constructor seeds the base
 * class's DayNoteId, DayNote and IncludeInSchedule from the note being edited, and stores separate
 * callbacks for update and delete. Both commands follow one flow: set RequestType, mark busy, call
 * the schedule service, then clear busy in finally. A true result raises the matching callback,
 * shows a success alert and closes the modal, while a false result shows a failure alert. Update
 * sends the whole note, and delete sends only its id.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    public class ManagerEditDayNoteViewModel : ManagerDayNoteViewModel
    {
        /// <summary>
        /// Raised with a null sender and null args, and only when UpdateDayNote returns true.
        /// </summary>
        EventHandler SuccessUpdateDayNoteEventHandler;
        /// <summary>
        /// Raised with a null sender and null args, and only when DeleteDayNote returns true.
        /// </summary>
        EventHandler SuccessDeleteDayNoteEventHandler;

        public ManagerEditDayNoteViewModel(int dayNoteId,
                                           string dayNote,
                                           bool includeInSchedule,
                                           int customerId,
                                           DateTime selectedDateTime,
                                           EventHandler successUpdateDayNoteEventHandler,
                                           EventHandler successDeleteDayNoteEventHandler,
                                           EventHandler popModalEventHandler,
                                           IDialogService dialogService,
                                           IScheduleService scheduleService) :
                                           base(customerId, selectedDateTime, popModalEventHandler, dialogService, scheduleService)
        {
            // The form starts from the stored note's values, so an update sends them back
            // unchanged unless the user edits them.
            DayNoteId = dayNoteId;
            DayNote = dayNote;
            IncludeInSchedule = includeInSchedule;

            SuccessUpdateDayNoteEventHandler = successUpdateDayNoteEventHandler;
            SuccessDeleteDayNoteEventHandler = successDeleteDayNoteEventHandler;
        }

        public ICommand UpdateDayNoteCommand
        {
            get
            {
                // Each read of this property builds a new Command.
                return new Command(async (item) =>
                {
                    RequestType = DayNoteRequestType.UpdateDayNote;
                    IsBusy = true;
                    // Null means no service answer. For example, empty text returns early with
                    // isSuccess still null, so finally only clears IsBusy.
                    bool? isSuccess = null;

                    try
                    {
                        // Empty text blocks the update without any message, so clearing the text
                        // never removes the note. Only DeleteDayNoteCommand does that. A null
                        // DayNote throws here and reaches the generic catch.
                        if (DayNote.Length <= 0)
                        {
                            return;
                        }

                        // Id = DayNoteId tells the service which note to replace. The other fields
                        // carry the current form values, with CustomerId sent as LocationId.
                        var scheduleNote = new ScheduleNoteModel
                        {
                            Id = DayNoteId,
                            LocationId = CustomerId,
                            NoteDate = SelectedDateTime,
                            Text = DayNote,
                            IncludeInSchedule = this.IncludeInSchedule
                        };

                        bool result = await _scheduleService.UpdateDayNote(scheduleNote);
                        isSuccess = result;
                    }
                    catch (NoInternetException)
                    {
                        // Exceptions leave isSuccess null, so this alert is the only one shown and
                        // finally just clears IsBusy.
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE, false);
                        return;
                    }
                    catch (Exception)
                    {
                        await _dialogService.ShowFailedDisplayAlertView(false);
                        return;
                    }
                    finally
                    {
                        IsBusy = false;

                        if (isSuccess == true)
                        {
                            // The order is callback, then the awaited success alert, then pop. The
                            // modal closes only after the alert call completes.
                            SuccessUpdateDayNoteEventHandler?.Invoke(null, null);

                            await _dialogService.ShowDisplayAlertView(
                                Constants.ALERTVIEW_SUCCESS_TITLE,
                                $"Successfully updated day note",
                                Constants.ALERTVIEW_OK,
                                false);

                            PopModalEventHandler?.Invoke(null, null);
                        }

                        // A false result from UpdateDayNote is the only path that reaches this
                        // alert.
                        if (isSuccess == false)
                        {
                            await _dialogService.ShowFailedDisplayAlertView(false);
                        }
                    }
                });
            }

        }

        public ICommand DeleteDayNoteCommand
        {
            get
            {
                return new Command(async (item) =>
                {
                    // Setting RequestType before IsBusy means the base class sees the delete
                    // operation whenever the busy state is raised.
                    RequestType = DayNoteRequestType.DeleteDayNote;
                    IsBusy = true;
                    bool? isSuccess = null;

                    try
                    {
                        // There is no text check here. Delete needs only DayNoteId, so it runs
                        // even when DayNote is empty or null.
                        bool result = await _scheduleService.DeleteDayNote(this.DayNoteId);
                        isSuccess = result;
                    }
                    catch (NoInternetException)
                    {
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE, false);
                        return;
                    }
                    catch (Exception)
                    {
                        await _dialogService.ShowFailedDisplayAlertView(false);
                        return;
                    }
                    finally
                    {
                        // As in update, busy is cleared on every exit before any outcome dialog.
                        IsBusy = false;

                        if (isSuccess == true)
                        {
                            // Raised before the success alert, and the modal is popped only after
                            // that alert call completes.
                            SuccessDeleteDayNoteEventHandler?.Invoke(null, null);

                            await _dialogService.ShowDisplayAlertView(
                                Constants.ALERTVIEW_SUCCESS_TITLE,
                                $"Successfully deleted day note",
                                Constants.ALERTVIEW_OK,
                                false);

                            PopModalEventHandler?.Invoke(null, null);
                        }

                        if (isSuccess == false)
                        {
                            // Reached only when DeleteDayNote returns false. Exceptions already
                            // showed their alert in a catch.
                            await _dialogService.ShowFailedDisplayAlertView(false);
                        }
                    }

                    return;

                });
            }

        }
    }

}

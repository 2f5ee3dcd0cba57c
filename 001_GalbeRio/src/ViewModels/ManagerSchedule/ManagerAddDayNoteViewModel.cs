/*
 * Creates a new schedule day note for one customer and date from a modal form. The constructor
 * defaults the note to be included in the schedule and stores the caller's success callback. The
 * base class holds the customer, date, note text, services and pop-modal handler. Running
 * AddDayNoteCommand sends the note to the schedule service. On a true result it raises the success
 * callback, awaits a success alert and then closes the modal, in that order.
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
    public class ManagerAddDayNoteViewModel : ManagerDayNoteViewModel
    {
        /// <summary>
        /// Raised with a null sender and null args, and only after AddDayNote returns true, before
        /// the success alert is shown.
        /// </summary>
        EventHandler SuccessAddDayNoteEventHandler;

        public ManagerAddDayNoteViewModel(int customerId,
                                          DateTime selectedDateTime,
                                          EventHandler successAddDayNoteEventHandler,
                                          EventHandler popModalEventHandler,
                                          IDialogService dialogService,
                                          IScheduleService scheduleService) :
                                           base(customerId, selectedDateTime, popModalEventHandler, dialogService, scheduleService)
        {
            // A new note starts as included in the schedule until the form changes the flag.
            IncludeInSchedule = true;
            SuccessAddDayNoteEventHandler = successAddDayNoteEventHandler;
        }

        /// <summary>
        /// Each read of this property builds a new Command around the same lambda.
        /// </summary>
        public ICommand AddDayNoteCommand
        {
            get
            {
                return new Command(async (item) =>
                {
                    RequestType = DayNoteRequestType.AddDayNote;
                    IsBusy = true;
                    // Tri-state outcome read in finally. Null means there was no service answer
                    // (empty text or an exception), so neither outcome branch runs. True and false
                    // pick the success or failure path.
                    bool? isSuccess = null;

                    try
                    {
                        // Empty text ends the command with no request and no dialog, while finally
                        // still clears IsBusy. A null DayNote throws here and is handled by the
                        // generic catch.
                        if (DayNote.Length <= 0)
                        {
                            return;
                        }

                        // Id is 0 for a new note, whereas the edit view model sends its stored
                        // DayNoteId. CustomerId is sent as LocationId.
                        var scheduleNote = new ScheduleNoteModel
                        {
                            Id = 0,
                            LocationId = CustomerId,
                            NoteDate = SelectedDateTime,
                            Text = DayNote,
                            IncludeInSchedule = this.IncludeInSchedule
                        };

                        bool result = await _scheduleService.AddDayNote(scheduleNote);
                        isSuccess = result;
                    }
                    catch (NoInternetException)
                    {
                        // Each catch shows its own alert and leaves isSuccess null, so finally
                        // adds no second dialog.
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
                        // Busy is cleared on every exit path, including the empty-text return and
                        // both catches, before any success or failure dialog appears.
                        IsBusy = false;

                        if (isSuccess == true)
                        {
                            SuccessAddDayNoteEventHandler?.Invoke(null, null);

                            await _dialogService.ShowDisplayAlertView(
                                Constants.ALERTVIEW_SUCCESS_TITLE,
                                $"Successfully added day note",
                                Constants.ALERTVIEW_OK,
                                false);

                            // The modal closes only after the awaited success alert call
                            // completes.
                            PopModalEventHandler?.Invoke(null, null);
                        }

                        if (isSuccess == false)
                        {
                            await _dialogService.ShowFailedDisplayAlertView(false);
                        }
                    }
                });
            }

        }


    }
}

/*
 * Lists the day notes for one customer and date, and lets the manager add or edit them. The
 * constructor builds the view model and loads the notes at once. Tapping a note pushes an edit
 * page, and the toolbar opens an add page as a modal. Each child page gets back one of this page's
 * success handlers. After any successful add, edit or delete, the list is reloaded and the
 * caller's handler is raised, so the page that opened this one can refresh as well.
 */
using System;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls.Control;
using GalbeRio.ViewModels.ManagerSchedule;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.CustomViews;


namespace GalbeRio.Views.Manager.ScheduleShifts.Version2
{
    public partial class ManagerDayNotesPage : BaseContentPage
    {
        ManagerDayNoteListViewModel _viewModel;

        /// <summary>
        /// Supplied by the opener. It is invoked with a null sender and null args after each add,
        /// edit or delete, and it is skipped when null.
        /// </summary>
        private EventHandler _successUpdateDayNoteEventHandler;
        public ManagerDayNotesPage(int customerId, DateTime selectedDateTime, EventHandler SuccessUpdateDayNoteEventHandler)
        {
            InitializeComponent();

            var dialogService = DependencyService.Get<IDialogService>();
            var scheduleService = Xamarin.Forms.DependencyService.Get<IScheduleService>();

            _successUpdateDayNoteEventHandler = SuccessUpdateDayNoteEventHandler;

            BindingContext = _viewModel = new ManagerDayNoteListViewModel(customerId, selectedDateTime, dialogService, scheduleService);
            // Starts the load right away, so the list fills when the page first shows.
            _viewModel.GetDayNotesCommand.Execute(null);
        }

        void CustomListViewRecycleElement_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                var item = e.Item as ScheduleNoteModel;
                // Taps on anything that is not a ScheduleNoteModel are ignored.
                if (item == null)
                {
                    return;
                }

                // SuccessUpdateDayNoteEventHandler here binds to this page's method, not to the
                // constructor parameter, so the list reloads before the opener's handler is
                // forwarded.
                ManagerEditDayNotePage page = new ManagerEditDayNotePage(item, _viewModel.CustomerId, _viewModel.SelectedDateTime, SuccessUpdateDayNoteEventHandler, SuccessDeleteDayNoteEventHandler);
                await Navigation.PushAsync(page);
            });
        }

        void SuccessAddDayNoteEventHandler(object sender, EventArgs e)
        {
            // Reloads from the service instead of inserting the new note locally, so the list
            // matches the stored data.
            _viewModel.GetDayNotesCommand.Execute(null);

            _successUpdateDayNoteEventHandler?.Invoke(null, null);
        }

        void SuccessUpdateDayNoteEventHandler(object sender, EventArgs e)
        {
            _viewModel.GetDayNotesCommand.Execute(null);

            _successUpdateDayNoteEventHandler?.Invoke(null, null);
        }

        void SuccessDeleteDayNoteEventHandler(object sender, EventArgs e)
        {
            _viewModel.GetDayNotesCommand.Execute(null);

            _successUpdateDayNoteEventHandler?.Invoke(null, null);
        }

        void AddToolbarItem_Clicked(object sender, System.EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                ManagerAddDayNotePage page = new ManagerAddDayNotePage(_viewModel.CustomerId, _viewModel.SelectedDateTime,SuccessAddDayNoteEventHandler);

                // Wrapping the add page in its own navigation page gives the modal its own
                // navigation stack and bar.
                CustomNavigationPage navigationPage = new CustomNavigationPage(page);
                await Navigation.PushModalAsync(navigationPage);
            });
        }
    }
}

/*
 * Shows the employee's roster through MyRosterViewModel, built with services fetched from the
 * dependency service. When the view model raises AddNotesEventHandler with a shift, the page asks
 * for a note under the shift's position name and hands the answer back to AddNotes.
 */
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.Roster;

namespace GalbeRio.Views.Employee.MyRoster
{
    /// <summary>
    /// The employee's roster for a week, opened from the menu's My Roster item.
    /// </summary>
    public partial class MyRosterPage : BaseContentPage
    {
        readonly MyRosterViewModel _viewModel;

        public MyRosterPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new MyRosterViewModel(DependencyService.Get<IEmployeeService>(),
                                                                DependencyService.Get<ITimeClockService>(),
                                                                DependencyService.Get<IDialogService>());
            _viewModel.AddNotesEventHandler += AddNotesEventHandler;
        }

        /// <summary>
        /// async void because it is an event handler, so the view model cannot await it or see its
        /// exceptions.
        /// </summary>
        async void AddNotesEventHandler(object sender, ScheduleShift shift)
        {
            // DisplayPromptAsync returns null on Cancel, and that null is still passed to
            // AddNotes.
            var note = await DisplayPromptAsync("Add Notes", shift.Position?.Name, "Save", "Cancel");
            await _viewModel.AddNotes(shift, note);
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Rows are not selectable; their buttons do the work.
            ((ListView)sender).SelectedItem = null;
        }
    }
}

/*
 * Lists the given shifts through SelectShiftPageViewModel and hands the tapped one to the
 * ISelectShiftPage callback. That callback decides what happens next; MobileTimeClockPage, for
 * example, stores the shift and pops this page.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.MobileTimeClockv2.ViewModel;
using BaseContentPage = GalbeRio.CustomViews.BaseContentPage;

namespace GalbeRio.Views.Common.MobileTimeClockv2.View
{
    public partial class SelectShiftPage : BaseContentPage
    {
        private ISelectShiftPage _selectShitPage;
        public SelectShiftPage(List<EmployeeScheduleShift> scheduleShifts, ISelectShiftPage iSelectShiftPage)
        {
            InitializeComponent();
            BindingContext = new SelectShiftPageViewModel(scheduleShifts);
            _selectShitPage = iSelectShiftPage;
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The as cast gives null when the tapped item is not an EmployeeScheduleShift, and
            // that null is passed on to the callback.
            var dateType = e.Item as EmployeeScheduleShift;
            _selectShitPage.ShiftDidSelected(dateType);
        }
    }
}

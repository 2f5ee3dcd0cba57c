namespace GalbeRio.Views.Common.MobileTimeClockv2.View
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using GalbeRio.Common.Models;

    /// <summary>
    /// Interface to be implemented by <see cref="MobileTimeClockv2Page"/> to have a callback for clocking in.
    /// </summary>
    public interface IMobileTimeClockNavigation
    {
        /// <summary>
        /// Navigate to schedule list page.
        /// </summary>
        /// <returns>Async task.</returns>
        /// <param name="scheduleShifts">Schedule shifts.</param>
        Task NavigateToScheduleListPage(List<EmployeeScheduleShift> scheduleShifts);

        /// <summary>
        /// Unlike NavigateToScheduleListPage, this takes no argument, so the unscheduled page
        /// receives no shift list from this call.
        /// </summary>
        Task NavigateToUnschedulePage();
    }
}

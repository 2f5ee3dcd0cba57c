namespace GalbeRio.Views.Common.MobileTimeClockv2.View
{
    using GalbeRio.Common.Models;

    /// <summary>
    /// Select shift page interface.
    /// </summary>
    public interface ISelectShiftPage
    {
        /// <summary>
        /// Select shift did selected.
        /// </summary>
        /// <param name="scheduleShift">Schedule shift.</param>
        void ShiftDidSelected(EmployeeScheduleShift scheduleShift);
    }
}

namespace GalbeRio.Interfaces
{
    using System;

    /// <summary>
    /// Widget picker service.
    /// </summary>
    public interface IWidgetPickerService
    {
        /// <summary>
        /// Shows the date picker.
        /// </summary>
        /// <param name="dateHandler">Date handler.</param>
        /// <param name="initialDateTime">Initial date time.</param>
        void ShowDatePicker(EventHandler<DateTime> dateHandler, DateTime? initialDateTime = null);
    }
}

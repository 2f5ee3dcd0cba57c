namespace GalbeRio.Views.Manager.Timesheets
{
    using GalbeRio.Common.Models;

    /// <summary>
    /// Edit time sheet note page callback interface.
    /// </summary>
    public interface IEditTimeSheetNotePage
    {
        /// <summary>
        /// Delete button did tapped.
        /// </summary>
        /// <param name="timeSheetNote">Time sheet note.</param>
        void DeleteButtonDidTapped(TimeSheetNote timeSheetNote);

        /// <summary>
        /// Save button was tapped.
        /// </summary>
        /// <param name="timeSheetNote">Time sheet note.</param>
        /// <param name="text">Text.</param>
        void SaveButtonDidTapped(TimeSheetNote timeSheetNote, string text);
    }
}

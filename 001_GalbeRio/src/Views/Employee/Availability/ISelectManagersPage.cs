namespace GalbeRio.Views.Employee.Availability
{
    using System.Collections.Generic;
    using GalbeRio.Common.Models;

    /// <summary>
    /// Select managers page interface.
    /// </summary>
    public interface ISelectManagersPage
    {
        /// <summary>
        /// Select managers done button tapped.
        /// </summary>
        /// <param name="selectedManagers">Selected managers.</param>
        void SelectManagersDoneButtonTapped(List<EmployeeDto> selectedManagers);
    }
}

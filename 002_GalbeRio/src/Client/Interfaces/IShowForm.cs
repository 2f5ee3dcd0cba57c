/*
 * Declares pushing a page built from schedule employee entries and reading an integer position.
 */
using System.Collections.Generic;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface IShowForm
    {
        void PushPage(List<ScheduleEmployeeInfo> employeeNames);
        int GetPosition();
    }
}

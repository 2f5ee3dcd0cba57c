/*
 * Declares one awaited lookup that returns the EmployeeLeave record for a given employee id.
 */
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.DigitalOccurence;
using GalbeRio.Client.Models.EmployeeLeave;

namespace GalbeRio.Client.Interfaces
{
    public interface IEmployeeLeaveService
    {
        Task<EmployeeLeave> GetEmployeeLeave(int employeeId);
    }
}

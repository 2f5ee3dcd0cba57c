/*
 * Records an action type with its arguments string and returns the created ActionLog
 * asynchronously.
 */
using System.Threading.Tasks;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface IActionLogService
    {
        Task<ActionLog> AddActionLogAsync(string actionType, string arguments);
    }
}

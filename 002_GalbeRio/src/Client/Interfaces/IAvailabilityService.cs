/*
 * Reads availability for a requested period and sends availability updates, both asynchronously.
 */
using System.Threading.Tasks;
using GalbeRio.Common;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface IAvailabilityService
    {
        Task<AvailabilitiesModel> GetAvailability(PeriodRequestModel model);
        Task UpdateAvailability(UpdateAvailabilityRequestModel requestModel);
    }
}

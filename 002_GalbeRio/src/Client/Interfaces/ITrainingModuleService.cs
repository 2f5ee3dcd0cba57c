/*
 * Declares one call that returns a page of training videos for the given page number.
 */
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface ITrainingModuleService
    {
        Task<Pagination<TrainingVideo>> GetTrainingVideoList(int currentPage);
    }
}

using Xamarin.Forms;
using GalbeRio.Common.Models.InitialRequest;

namespace GalbeRio.Views.Common.InitialRequest
{
    /// <summary>
    /// One step the employee is asked to go through on start: the page that handles it, how many
    /// items it holds, and whether it has been offered yet.
    /// </summary>
    public class InitialEmployeeRequest
    {
        public InitialPageRequestEnum InitialPageRequestEnum { get; set; }

        public bool IsDone { get; set; }

        public int RequirementCount { get; set; }

        public ContentPage ContentPage { get; set; }
    }
}

using GalbeRio.Client.Models.PatrolSites;

namespace GalbeRio.ViewModels.PatrolSites
{
    /// <summary>
    /// The call-out details of a patrol being ended, for a last check and edit, with the time the
    /// site expects to be attended.
    /// </summary>
    public class IncidentCallOutEndShiftViewModel : BaseViewModel
    {
        public IncidentCallOutEndShiftViewModel(PatrolActivity patrolActivity, int expectedTimeOnSite)
        {
            PatrolActivity = patrolActivity;
            ExpectedTimeOnSite = expectedTimeOnSite;
        }

        /// <summary>
        /// The activity whose IncidentCallout the page edits.
        /// </summary>
        public PatrolActivity PatrolActivity { get; }

        public int ExpectedTimeOnSite { get; }
    }
}

/*
 * Declares the asynchronous patrol activity contract: logging a failed attempt, starting and
 * ending a patrol at a site, and reading the employee's last in-range activity and the last docket
 * number. StartPatrolActivity and EndPatrolActivity take the same parameters. These are the site
 * id, device time, user coordinates, an in-range flag, an optional off-site type and nullable site
 * latitude, longitude, distance threshold and user distance. They end with an incident callout and
 * runsheet session and visit ids that default to null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Client.Models;
using GalbeRio.Common.Models;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common.Models.DigitalOccurence;
using GalbeRio.Common.Models.PatrolSites;

namespace GalbeRio.Client.Interfaces
{
    public interface IPatrolActivityService
    {
        /// <summary>
        /// Takes the activity type explicitly, and has no in-range flag and no callout or runsheet
        /// parameters.
        /// </summary>
        Task<PatrolActivity> LogFailedPatrolActivityAttempt(
            PatrolActivityType patrolActivityType,
            int patrolSiteId,
            DateTime deviceTime,
            UserCoordinates userCoordinates,
            decimal? patrolSiteLatitude,
            decimal? patrolSiteLongitude,
            decimal? patrolSiteMaximumDistanceThreshold,
            decimal? userDistanceFromPatrolSite);

        Task<PatrolActivity> StartPatrolActivity(
            int patrolSiteId, 
            DateTime deviceTime, 
            UserCoordinates userCoordinates, 
            bool isWithinRange,
            PatrolOffSiteType? offSiteType,
            decimal? patrolSiteLatitude,
            decimal? patrolSiteLongitude,
            decimal? patrolSiteMaximumDistanceThreshold,
            decimal? userDistanceFromPatrolSite,
            IncidentCallout incidentCallOut  = null, 
            int? runsheetSessionId = null,
            int? runsheetSessionVisitId = null);

        Task<PatrolActivity> EndPatrolActivity(
            int patrolSiteId, 
            DateTime deviceTime, 
            UserCoordinates userCoordinates, 
            bool isWithinRange, 
            PatrolOffSiteType? offSiteType,
            decimal? patrolSiteLatitude,
            decimal? patrolSiteLongitude,
            decimal? patrolSiteMaximumDistanceThreshold,
            decimal? userDistanceFromPatrolSite,
            IncidentCallout incidentCallOut = null,
            int? runsheetSessionId = null,
            int? runsheetSessionVisitId = null);
        Task<PatrolActivity> GetEmployeeLastInInRangeActivity();

        Task<int> GetLastDocketNumber();
    }
}

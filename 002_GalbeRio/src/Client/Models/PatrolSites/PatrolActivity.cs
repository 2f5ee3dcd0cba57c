/*
 * Records one patrol event by an employee at a patrol site. It holds the device time, the activity
 * text and whether the user was within range, along with the user's coordinates and the site's
 * position, the maximum distance threshold and the measured distance. It can also carry an
 * off-site type, an incident callout, and runsheet session and visit ids.
 */
using System;
using Newtonsoft.Json;
using GalbeRio.Client.Models;
using GalbeRio.Common.Models.PatrolSites;

namespace GalbeRio.Client.Models.PatrolSites
{
    public class PatrolActivity
    {
        public int EmployeeId { get; set; }
        public int CompanyId { get; set; }
        public int PatrolSiteId { get; set; }
        public int UserId { get; set; }
        public DateTime DeviceTime { get; set; }
        public string Activity { get; set; }
        public bool IsWithinRange { get; set; }
        public string UserCoordinates { get; set; }

        public PatrolSite PatrolSite { get; set; }
        public decimal? PatrolSiteLatitude { get; set; }
        public decimal? PatrolSiteLongitude { get; set; }
        public decimal? PatrolSiteMaximumDistanceThreshold { get; set; }
        public decimal? UserDistanceFromPatrolSite { get; set; }

        public int? OffSiteType { get; set; }

        public IncidentCallout IncidentCallout { get; set; }

        public int? RunsheetSessionId { get; set; }
        public int? RunsheetSessionVisitId { get; set; }

        public PatrolActivity()
        {
        }

        /// <summary>
        /// Copies every field except RunsheetSessionId and RunsheetSessionVisitId, which stay null.
        /// PatrolSite is shared by reference, while a new IncidentCallout is built from the
        /// source's. A null argument throws.
        /// </summary>
        public PatrolActivity(PatrolActivity patrolActivity)
        {
            EmployeeId = patrolActivity.EmployeeId;
            CompanyId = patrolActivity.CompanyId;
            PatrolSiteId = patrolActivity.PatrolSiteId;
            UserId = patrolActivity.UserId;
            DeviceTime = patrolActivity.DeviceTime;
            Activity = patrolActivity.Activity;
            IsWithinRange = patrolActivity.IsWithinRange;
            UserCoordinates = patrolActivity.UserCoordinates;

            PatrolSite = patrolActivity.PatrolSite;
            PatrolSiteLatitude = patrolActivity.PatrolSiteLatitude;
            PatrolSiteLongitude = patrolActivity.PatrolSiteLongitude;
            PatrolSiteMaximumDistanceThreshold = patrolActivity.PatrolSiteMaximumDistanceThreshold;
            UserDistanceFromPatrolSite = patrolActivity.UserDistanceFromPatrolSite;

            OffSiteType = patrolActivity.OffSiteType;
            IncidentCallout = new IncidentCallout(patrolActivity.IncidentCallout);
        }
    }
}

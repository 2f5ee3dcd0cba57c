/*
 * Turns patrol check-in and check-out events into PatrolActivity requests and sends them through
 * the inherited CustomSendAsync. It also fetches the employee's last in-range activity and last
 * docket number. Every request is stamped with the company and employee ids that
 * UserDefaultsManager holds at the moment of the call, so those ids must be set before any method
 * runs. The three write methods build nearly identical bodies and all post to the
 * StartPatrolActivity endpoint; the Activity text, in or out, is what tells them apart. The two
 * reads fill a URL template with the company id and then the employee id.
 */
using System;
using System.Threading.Tasks;
using ModernHttpClient;
using Newtonsoft.Json;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common.Models.PatrolSites;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class PatrolActivityService : BaseService, IPatrolActivityService
    {
        /// <summary>
        /// Records an attempt that did not count: IsWithinRange is fixed to false, and no off-site
        /// type, callout or runsheet ids are sent. Any patrolActivityType other than In is sent as
        /// out.
        /// </summary>
        public async Task<PatrolActivity> LogFailedPatrolActivityAttempt(PatrolActivityType patrolActivityType, int patrolSiteId, DateTime deviceTime, UserCoordinates userCoordinates, decimal? patrolSiteLatitude, decimal? patrolSiteLongitude, decimal? patrolSiteMaximumDistanceThreshold, decimal? userDistanceFromPatrolSite)
        {
            // UserId and EmployeeId both take the current employee id. DeviceTime is rebuilt from
            // its parts, which drops milliseconds and sets the kind to Unspecified, so
            // 09:05:07.900 UTC is sent as 09:05:07 with no UTC or local marker.
            var request = new PatrolActivity
            {
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                UserId = UserDefaultsManager.CurrentUserEmployeeId,
                PatrolSiteId = patrolSiteId,
                DeviceTime = new DateTime(deviceTime.Year, deviceTime.Month, deviceTime.Day, deviceTime.Hour, deviceTime.Minute, deviceTime.Second, DateTimeKind.Unspecified),
                Activity = patrolActivityType == PatrolActivityType.In ? "in" : "out",
                IsWithinRange = false,
                UserCoordinates = JsonConvert.SerializeObject(userCoordinates),
                PatrolSiteLatitude = patrolSiteLatitude,
                PatrolSiteLongitude = patrolSiteLongitude,
                PatrolSiteMaximumDistanceThreshold = patrolSiteMaximumDistanceThreshold,
                UserDistanceFromPatrolSite = userDistanceFromPatrolSite
            };

            // Passes null in the query-string slot and the request as the body, and returns the
            // PatrolActivity the server sends back.
            return await CustomSendAsync<PatrolActivity>(EndpointName.SecondEndpoints.StartPatrolActivity, null, request);
        }

        /// <summary>
        /// Check-in variant: Activity is always in, and a null userCoordinates is sent as an empty
        /// string rather than serialized.
        /// </summary>
        public async Task<PatrolActivity> StartPatrolActivity(int patrolSiteId, DateTime deviceTime, UserCoordinates userCoordinates, bool isWithinRange, PatrolOffSiteType? offSiteType, decimal? patrolSiteLatitude, decimal? patrolSiteLongitude, decimal? patrolSiteMaximumDistanceThreshold, decimal? userDistanceFromPatrolSite, IncidentCallout incidentCallOut = null, int? runsheetSessionId = null, int? runsheetSessionVisitId = null)
        {
            var request = new PatrolActivity
            {
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                UserId = UserDefaultsManager.CurrentUserEmployeeId,
                PatrolSiteId = patrolSiteId,
                DeviceTime = new DateTime(deviceTime.Year, deviceTime.Month, deviceTime.Day, deviceTime.Hour, deviceTime.Minute, deviceTime.Second, DateTimeKind.Unspecified),
                Activity = "in",
                IsWithinRange = isWithinRange,
                UserCoordinates = userCoordinates == null? string.Empty: JsonConvert.SerializeObject(userCoordinates),
                PatrolSiteLatitude = patrolSiteLatitude,
                PatrolSiteLongitude = patrolSiteLongitude,
                PatrolSiteMaximumDistanceThreshold = patrolSiteMaximumDistanceThreshold,
                UserDistanceFromPatrolSite = userDistanceFromPatrolSite,
                OffSiteType = (int?)offSiteType,
                IncidentCallout = incidentCallOut,
                RunsheetSessionId = runsheetSessionId,
                RunsheetSessionVisitId = runsheetSessionVisitId
            };

            return await CustomSendAsync<PatrolActivity>(EndpointName.SecondEndpoints.StartPatrolActivity, null, request);
        }

        /// <summary>
        /// Check-out counterpart of StartPatrolActivity, with Activity set to out and posted to the
        /// same endpoint. Here userCoordinates is serialized without a null check, so null becomes
        /// the JSON text null.
        /// </summary>
        public async Task<PatrolActivity> EndPatrolActivity(int patrolSiteId, DateTime deviceTime, UserCoordinates userCoordinates, bool isWithinRange, PatrolOffSiteType? offSiteType ,decimal? patrolSiteLatitude, decimal? patrolSiteLongitude, decimal? patrolSiteMaximumDistanceThreshold, decimal? userDistanceFromPatrolSite, IncidentCallout incidentCallOut = null, int? runsheetSessionId = null, int? runsheetSessionVisitId = null)
        {
            // The nullable enum cast for OffSiteType keeps null as null and otherwise sends the
            // enum's underlying number.
            var request = new PatrolActivity
            {
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                UserId = UserDefaultsManager.CurrentUserEmployeeId,
                PatrolSiteId = patrolSiteId,
                DeviceTime = new DateTime(deviceTime.Year, deviceTime.Month, deviceTime.Day, deviceTime.Hour, deviceTime.Minute, deviceTime.Second, DateTimeKind.Unspecified),
                Activity = "out",
                IsWithinRange = isWithinRange,
                UserCoordinates = JsonConvert.SerializeObject(userCoordinates),
                PatrolSiteLatitude = patrolSiteLatitude,
                PatrolSiteLongitude = patrolSiteLongitude,
                PatrolSiteMaximumDistanceThreshold = patrolSiteMaximumDistanceThreshold,
                UserDistanceFromPatrolSite = userDistanceFromPatrolSite,
                OffSiteType = (int?)offSiteType,
                IncidentCallout = incidentCallOut,
                RunsheetSessionId = runsheetSessionId,
                RunsheetSessionVisitId = runsheetSessionVisitId
            };

            return await CustomSendAsync<PatrolActivity>(EndpointName.SecondEndpoints.StartPatrolActivity, null, request);
        }

        /// <summary>
        /// Reads the current employee's most recent in-range activity; the two format arguments
        /// fill placeholders 0 and 1 with the company id and then the employee id.
        /// </summary>
        public async Task<PatrolActivity> GetEmployeeLastInInRangeActivity()
        {
            var endPoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetEmployeeLastInRangeActivity);
            // endPoint.URL is overwritten with the filled-in string, so the template may only use
            // indexes 0 and 1; any higher index makes string.Format throw FormatException.
            endPoint.URL = string.Format(endPoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), UserDefaultsManager.CurrentUserEmployeeId.ToString());
            return await CustomSendAsync<PatrolActivity>(endPoint);
        }

        /// <summary>
        /// Fetches the last docket number for the current company and employee with the same URL
        /// pattern as the call above, and returns it as an int.
        /// </summary>
        public async Task<int> GetLastDocketNumber()
        {
            var endPoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetLastDocketNumber);
            endPoint.URL = string.Format(endPoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), UserDefaultsManager.CurrentUserEmployeeId.ToString());
            return await CustomSendAsync<int>(endPoint);
        }

    }
}

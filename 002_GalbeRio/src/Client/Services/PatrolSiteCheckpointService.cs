/*
 * Client calls for patrol site checkpoints: looking them up by id or by site, validating a scanned
 * QR or NFC value, recording a QR or NFC checkpoint scan, saving a checkpoint and flagging an NFC
 * detail as tagged. Each method builds a filled URL template, a query-string array or a request
 * body, adds the company and employee ids from UserDefaultsManager, and hands it to the inherited
 * CustomSendAsync. Validation and recording are separate calls; nothing in this class links a
 * validated scan to a later ScanQrCheckpoint or ScanNfcCheckpoint call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common.Models.NFC;
using GalbeRio.Common.Models.QRCode;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class PatrolSiteCheckpointService : BaseService, IPatrolSiteCheckpointService
    {
        /// <summary>
        /// Loads one checkpoint; the URL template receives the company id, checkpoint id and
        /// employee id as format arguments 0, 1 and 2, in that order.
        /// </summary>
        public async Task<PatrolSiteLocationCheckpoint> GetPatrolSiteLocationCheckpoint(int patrolSiteLocationCheckpointId)
        {
            var endPoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetPatrolSiteLocationCheckpointById);
            endPoint.URL = string.Format(endPoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), patrolSiteLocationCheckpointId.ToString(), UserDefaultsManager.CurrentUserEmployeeId.ToString());
            return await CustomSendAsync<PatrolSiteLocationCheckpoint>(endPoint);
        }

        /// <summary>
        /// Lists the checkpoints of one site as query-string pairs rather than a filled URL.
        /// IsActive is always sent as 1, Limit carries pageSize, and referenceId and referenceName
        /// are optional filters.
        /// </summary>
        public async Task<List<PatrolSiteLocationCheckpoint>> GetPatrolSiteLocationCheckpointByPatrolSiteId(int patrolSiteId, int? referenceId, string referenceName, int pageSize)
        {
            // A null referenceId yields a null value through the ?. operator, and a null
            // referenceName passes through as null; how such pairs go out is left to
            // CustomSendAsync.
            var queryString = new[]
            {
                new KeyValuePair<string, string>("PatrolSiteId", patrolSiteId.ToString()),
                new KeyValuePair<string, string>("Limit", pageSize.ToString()),
                new KeyValuePair<string, string>("ReferenceId", referenceId?.ToString()),
                new KeyValuePair<string, string>("ReferenceName", referenceName),
                new KeyValuePair<string, string>("IsActive", "1"),
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString())
            };

            return await CustomSendAsync<List<PatrolSiteLocationCheckpoint>>(EndpointName.SecondEndpoints.GetPatrolSiteLocationCheckpointByPatrolSiteId, queryString);
        }

        /// <summary>
        /// Records a QR checkpoint scan. Arguements is an empty string when checkpointArguments is
        /// null and JSON otherwise, while a null userCoordinates is serialized to the JSON text
        /// null.
        /// </summary>
        public async Task<PatrolSiteQrCheckpointDetail> ScanQrCheckpoint(int patrolSiteId, int patrolSiteLocationCheckpointId, string comments, DateTime deviceTime, UserCoordinates userCoordinates, bool isWithinRange, CheckpointArguments checkpointArguments)
        {
            // DeviceTime is cut to whole seconds with an Unspecified kind, as in the patrol
            // activity calls, so 14:30:59.999 becomes 14:30:59.
            var request = new PatrolSiteQRCheckpointRequest
            {
                PatrolSiteLocationCheckpointId = patrolSiteLocationCheckpointId,
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                PatrolSiteId = patrolSiteId,
                Comments = comments,
                IsWithinRange = isWithinRange,
                UserCoordinates = JsonConvert.SerializeObject(userCoordinates),
                Arguements = checkpointArguments == null ? string.Empty : JsonConvert.SerializeObject(checkpointArguments),
                UserId = UserDefaultsManager.CurrentUserEmployeeId,
                DeviceTime = new DateTime(deviceTime.Year, deviceTime.Month, deviceTime.Day, deviceTime.Hour, deviceTime.Minute, deviceTime.Second, DateTimeKind.Unspecified)
            };

            return await CustomSendAsync<PatrolSiteQrCheckpointDetail>(EndpointName.SecondEndpoints.ScanPatrolSiteQr, null, request);
        }

        /// <summary>
        /// Builds the same body as the QR scan plus NfcDetailId, posts it to the NFC scan endpoint
        /// and reads the reply as a PatrolSiteNfcCheckpoint.
        /// </summary>
        public async Task<PatrolSiteNfcCheckpoint> ScanNfcCheckpoint(int patrolSiteId, int patrolSiteLocationCheckpointId, int nfcDetailId, string comments, DateTime deviceTime, UserCoordinates userCoordinates, bool isWithinRange, CheckpointArguments checkpointArguments)
        {
            var request = new PatrolSiteNfcCheckpointRequest
            {
                PatrolSiteLocationCheckpointId = patrolSiteLocationCheckpointId,
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                PatrolSiteId = patrolSiteId,
                Comments = comments,
                IsWithinRange = isWithinRange,
                UserCoordinates = JsonConvert.SerializeObject(userCoordinates),
                Arguements = checkpointArguments == null ? string.Empty : JsonConvert.SerializeObject(checkpointArguments),
                UserId = UserDefaultsManager.CurrentUserEmployeeId,
                DeviceTime = new DateTime(deviceTime.Year, deviceTime.Month, deviceTime.Day, deviceTime.Hour, deviceTime.Minute, deviceTime.Second, DateTimeKind.Unspecified),
                NfcDetailId = nfcDetailId
            };

            return await CustomSendAsync<PatrolSiteNfcCheckpoint>(EndpointName.SecondEndpoints.ScanPatrolSiteNfc, null, request);
        }

        /// <summary>
        /// Saves one checkpoint by wrapping it in a one-item list, because both the request and the
        /// response carry lists.
        /// </summary>
        public async Task<PatrolSiteLocationCheckpoint> SavePatrolSiteCheckpoint(PatrolSiteLocationCheckpoint patrolSiteLocationCheckpoint)
        {
            var request = new PatrolSiteLocationCheckpointSaveRequest
            {
                PatrolSiteLocationCheckpoints = new List<PatrolSiteLocationCheckpoint> { patrolSiteLocationCheckpoint },
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId
            };

            // FirstOrDefault returns the first saved checkpoint, or null if the server returns an
            // empty list; a null list makes FirstOrDefault throw ArgumentNullException.
            return (await CustomSendAsync<List<PatrolSiteLocationCheckpoint>>(EndpointName.SecondEndpoints.SavePatrolSiteLocationCheckpoint, null, request)).FirstOrDefault();
        }

        /// <summary>
        /// Marks an NFC detail as tagged; HasTaggedNfc is always true, so this call cannot clear
        /// the flag.
        /// </summary>
        public async Task<PatrolNfcDetail> UpdateNfcDetailHasTagged(int patrolNfcDetailId)
        {
            var request = new UpdateNfcDetailHasTaggedRequest
            {
                Id = patrolNfcDetailId,
                HasTaggedNfc = true,
                UserId = UserDefaultsManager.CurrentUserEmployeeId,
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId
            };

            return await CustomSendAsync<PatrolNfcDetail>(EndpointName.SecondEndpoints.UpdateNfcDetailHasTagged, null, request);
        }

        /// <summary>
        /// Validates a scanned QR value. The reply is read as
        /// ValidatePatrolSiteLocationNfcResponse, the same type the NFC validation uses, and only
        /// its PatrolSiteLocationCheckpointDetail is returned.
        /// </summary>
        public async Task<PatrolSiteLocationCheckpoint> ValidatePatrolSiteQrScan(string scannedValue)
        {
            var request = new PatrolSiteValidateQrRequest
            {
                ScannedValue = scannedValue,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId
            };

            var response = await CustomSendAsync<ValidatePatrolSiteLocationNfcResponse>(EndpointName.SecondEndpoints.ValidatePatrolSiteQrScan, null, request);

            // A null response throws NullReferenceException here, while a response without a
            // detail returns null.
            return response.PatrolSiteLocationCheckpointDetail;
        }

        /// <summary>
        /// Validates an NFC scan by its scanned value and tag serial number and, unlike the QR
        /// variant, returns the whole response.
        /// </summary>
        public async Task<ValidatePatrolSiteLocationNfcResponse> ValidatePatrolSiteNfcScan(string scannedValue, string serialNumber)
        {
            var request = new PatrolSiteValidateNfcRequest
            {
                ScannedValue = scannedValue,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                SerialNumber = serialNumber,
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId
            };

            return await CustomSendAsync<ValidatePatrolSiteLocationNfcResponse>(EndpointName.SecondEndpoints.ValidatePatrolSiteNfcScan, null, request);
        }

        /// <summary>
        /// Loads all checkpoints of a site through a URL template filled with the company id, site
        /// id and employee id, without the paging, reference or IsActive filters of
        /// GetPatrolSiteLocationCheckpointByPatrolSiteId.
        /// </summary>
        public async Task<List<PatrolSiteLocationCheckpoint>> GetPatrolSiteLocationCheckpoints(int patrolSiteId)
        {
            var endPoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetPatrolSiteLocationCheckpoints);
            endPoint.URL = string.Format(endPoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), patrolSiteId.ToString(), UserDefaultsManager.CurrentUserEmployeeId.ToString());
            return await CustomSendAsync<List<PatrolSiteLocationCheckpoint>>(endPoint);
        }
    }
}

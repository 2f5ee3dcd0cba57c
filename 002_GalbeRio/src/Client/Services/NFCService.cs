/*
 * Wraps three NFC tag calls to the server: recording a scan checkpoint, marking a tag's setup as
 * done, and validating a scanned tag to get its site location. Each method packs its arguments
 * either into an NFCCheckpoint body or into name/value pairs. It then hands them, with an endpoint
 * from EndpointName.FirstEndpoints, to the inherited CustomSendAsync and returns its typed result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.NFC;

namespace GalbeRio.Client.Services
{
    public class NFCService : BaseService, INFCService
    {
        /// <summary>
        /// Copies each argument one-to-one into the checkpoint and sends the whole object as the
        /// request body rather than as name/value pairs. isWithinRange may be null and is passed
        /// through as is.
        /// </summary>
        public async Task<NFCCheckpoint> SaveNFCCheckPoint(int nfcId,
                                                        int scannedBy,
                                                        int siteLocationId,
                                                        int siteId,
                                                        string note,
                                                        DateTime deviceTime,
                                                        bool? isWithinRange,
                                                        string arguments,
                                                        string userCoordinates,
                                                        string siteCoordinates,
                                                        int companyId)
        {
            var checkPoint = new NFCCheckpoint
            {
                NFCDetailID = nfcId,
                ScannedBy = scannedBy,
                SiteLocationID = siteLocationId,
                SiteID = siteId,
                Comments = note,
                DeviceTime = deviceTime,
                IsWithinRange = isWithinRange,
                Arguments = arguments,
                UserCoordinates = userCoordinates,
                SiteCoordinates = siteCoordinates,
                CompanyId = companyId
            };
            return await CustomSendAsync<NFCCheckpoint>(EndpointName.FirstEndpoints.SaveNfcCheckPoint, bodyRequest: checkPoint);
        }

        public async Task<NFCDetail> UpdateNFCTagIsDone(int nfDetailId, bool isDone)
        {
            // bool.ToString() yields "True" or "False", so isDone = true is sent as isDoneSetup =
            // "True", and the id 42 is sent as "42".
            var request = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("nfcDetailID", nfDetailId.ToString()),
                new KeyValuePair<string, string>("isDoneSetup", isDone.ToString())
            };
            return await CustomSendAsync<NFCDetail>(EndpointName.FirstEndpoints.UpdateNfcTagIsDone, request);
        }

        public async Task<SiteLocation> ValidateNFC(string encodedNFCDetail, string serialNumber, int companyId)
        {
            // The encoded record and serial number are sent unchanged, and the pair keys are sent
            // exactly as written here. Renaming a key therefore changes the request the endpoint
            // receives.
            var request = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("encodedNFCRecord", encodedNFCDetail),
                new KeyValuePair<string, string>("serialNumber", serialNumber),
                new KeyValuePair<string, string>("companyId", companyId.ToString())
            };
            return await CustomSendAsync<SiteLocation>(EndpointName.FirstEndpoints.ValidateNfc, request);
        }
    }
}

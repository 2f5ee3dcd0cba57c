/*
 * Declares three NFC operations. The first saves a scanned checkpoint with device time, coordinate
 * strings and a nullable in-range flag. The second validates a parsed tag detail and serial number
 * into a SiteLocation. The third sets a done flag on an NFC detail.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.NFC;

namespace GalbeRio.Client.Interfaces
{
    public interface INFCService
    {
        Task<NFCCheckpoint> SaveNFCCheckPoint(
                int nfcId,
                int scannedBy,
                int siteLocationId,
                int siteId,
                string note,
                DateTime deviceTime,
                bool? isWithinRange,
                string arguments,
                string userCoordinates,
                string siteCoordinates,
                int companyId);

        Task<SiteLocation> ValidateNFC(string parsedSiteDetail, string serialNumber, int companyId);
        Task<NFCDetail> UpdateNFCTagIsDone(int nfDetailId, bool isDone);
    }
}

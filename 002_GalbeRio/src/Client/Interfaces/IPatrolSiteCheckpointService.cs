/*
 * Declares patrol site checkpoint operations: reading one checkpoint, a paged set for a site or
 * all checkpoints for a site; validating scanned QR and NFC values; recording scans; saving a
 * checkpoint; and marking an NFC detail as tagged. The validation calls take the raw scanned
 * string, plus a serial number for NFC. The scan-recording calls take the patrol site and
 * checkpoint ids, device time, user coordinates, an in-range flag and CheckpointArguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.Models;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.NFC;
using GalbeRio.Common.Models.QRCode;

namespace GalbeRio.Client.Interfaces
{
    public interface IPatrolSiteCheckpointService
    {
        Task<PatrolSiteLocationCheckpoint> GetPatrolSiteLocationCheckpoint(int patrolSiteLocationCheckpointId);
        Task<List<PatrolSiteLocationCheckpoint>> GetPatrolSiteLocationCheckpointByPatrolSiteId(int patrolSiteId, int? referenceId, string referenceName, int pageSize);
        Task<PatrolSiteQrCheckpointDetail> ScanQrCheckpoint(int patrolSiteId, int patrolSiteLocationCheckpointId, string comments, System.DateTime deviceTime, UserCoordinates userCoordinates, bool isWithinRange, CheckpointArguments checkpointArguments);
        /// <summary>
        /// Differs from ScanQrCheckpoint only by the extra nfcDetailId.
        /// </summary>
        Task<PatrolSiteNfcCheckpoint> ScanNfcCheckpoint(int patrolSiteId, int patrolSiteLocationCheckpointId, int nfcDetailId, string comments, System.DateTime deviceTime, UserCoordinates userCoordinates, bool isWithinRange, CheckpointArguments checkpointArguments);
        Task<PatrolSiteLocationCheckpoint> SavePatrolSiteCheckpoint(PatrolSiteLocationCheckpoint patrolSiteLocationCheckpoint);
        Task<PatrolNfcDetail> UpdateNfcDetailHasTagged(int patrolNfcDetailId);
        Task<PatrolSiteLocationCheckpoint> ValidatePatrolSiteQrScan(string scannedValue);
        Task<ValidatePatrolSiteLocationNfcResponse> ValidatePatrolSiteNfcScan(string scannedValue, string serialNumber);
        Task<List<PatrolSiteLocationCheckpoint>> GetPatrolSiteLocationCheckpoints(int patrolSiteId);
    }
}

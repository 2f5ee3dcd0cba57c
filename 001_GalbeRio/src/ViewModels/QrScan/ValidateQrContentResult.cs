using GalbeRio.Common.Models.TimeClock;

namespace GalbeRio.ViewModels.QrScan
{
    /// <summary>
    /// What a scanned QR code resolved to: the next action, the checkpoint's position and range,
    /// and the two ids the checkpoint log is saved under.
    /// </summary>
    public class ValidateQrContentResult
    {
        public ScanQrAction ScanQrAction { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public int? MaxDistanceThreshold { get; set; }
        public int ReferenceId1 { get; set; }
        public int ReferenceId2 { get; set; }
        public Coordinates SiteCoordinate { get; set; }

        public ValidateQrContentResult()
        {
        }

        public ValidateQrContentResult(ScanQrAction scanQrAction)
        {
            ScanQrAction = scanQrAction;
        }
    }
}

namespace GalbeRio.ViewModels.QrScan
{
    /// <summary>
    /// Scan QR action.
    /// </summary>
    public enum ScanQrAction
    {
        /// <summary>
        /// InvalidContent is 0, so an unassigned action reads as invalid rather than as proceeding.
        /// </summary>
        InvalidContent,
		ShowCommentPopup,
        ProceedRequest
    }
}

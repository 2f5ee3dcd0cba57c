/*
 * Shared enums for location filtering, GPS fix outcome, file preview kind, notification severity,
 * time clock state, report type, leave type and default user image. Several give every member an
 * explicit number, which keeps their integer values fixed if members are reordered.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
namespace GalbeRio.Helpers
{
    public enum LocationsFilterType
    {
        Managed = 0,
        Assigned = 1,
        All = 2,
        AllAssigned = 3,
        UnAssigned = 4,
        FavoriteCustomers = 5,
        None = 6,
    }

    public enum GPSStatusEnum
    {
        NoGPSRecord = 0,
        Failed = 1,
        SuccessWithHighAccuracyError = 2,
        SuccessWithTimeStampExpired = 3,
        Success = 4,
        UserChooseNotToProceed = 5
    }

    public enum FilePreviewerFileType {
        Unknown = 0,
        RemoteImage,
        LocalImage,
        RemotePDF,
        LocalPDFiOS,
        LocalPDFAndroid,
        RemoteDocument,
        LocalDocument,
    }

    public enum NotificationType {
        Success,
        Warning,
        Info,
        Error,
    }

    public enum TimeClockStatus {
        Clockin,
        StartBreak,
        EndBreak,
        Clockout,
        ConflictShifts,
        UnscheduledShifts,
        Loading,
        LoadFailed
    }

    public enum ReportType {
        DigitalOccurence,
        Site,
        PatrolSite,
        All
    }
}

namespace GalbeRio
{
    /// <summary>
    /// Paid and Unpaid are 3 and 6, so default(LeaveTypeKind), which is 0, matches neither member.
    /// </summary>
    public enum LeaveTypeKind {
        Paid = 3,
        Unpaid = 6
    }

    public enum DefaultUserImageViewType {
        Group = 1,
        Person = 2
    }
}

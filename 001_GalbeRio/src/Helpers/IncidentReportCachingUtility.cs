/*
 * Keeps on-screen lists of compliance reports in step with
 * CachedData.Instance.CachedIncidentReport, the local cache of reports that are pending or failed
 * upload. Each operation has one overload for ComplianceSubmitted lists and one for
 * ManagerIncidentReportItemViewModel lists, which wraps each report in a view model and filters by
 * report type. Cache reads and writes are awaited in place, but every change to an
 * InfiniteScrollCollection is queued to the main thread with Device.BeginInvokeOnMainThread, so
 * the list changes only when those queued actions run. A cached entry is tied to a list item by
 * NotificationID and to a server copy by a non-zero ComplianceID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;

namespace GalbeRio.Helpers
{
    public class IncidentReportCachingUtility
    {
        /// <summary>
        /// Age in minutes after which LoadFailedReports marks a dated cached report Failed. The
        /// test is strictly greater, so a report 3 minutes old stays pending and one 4 minutes old
        /// fails.
        /// </summary>
        private static readonly int PENDING_UPLOAD_MINUTES_VALIDITY = 3;

        /// <summary>
        /// Drops the pending list item that has the same NotificationID and puts the given report
        /// at the top with NotificationID and LocalReferenceComplianceID zeroed. It then deletes
        /// the report's cache entry.
        /// </summary>
        public static async Task UpdatePendingToSuccessReport(InfiniteScrollCollection<ComplianceSubmitted> compliances, Compliance compliance)
        {
            ComplianceSubmitted successPendingReport = compliances.FirstOrDefault(c => c.NotificationID == compliance.NotificationID);

            if (successPendingReport != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    compliances.Remove(successPendingReport);
                });
            }

            // The id is captured before zeroing because the cache entry is removed by it
            // afterwards.
            var pendingNotificationId = compliance.NotificationID;

            compliance.NotificationID = 0;
            compliance.LocalReferenceComplianceID = 0;

            Device.BeginInvokeOnMainThread(() =>
            {
                compliances.Insert(0, compliance);
            });

            await CachedData.Instance.CachedIncidentReport.RemoveReport(pendingNotificationId);
        }

        /// <summary>
        /// Puts the cached report for pendingNotificationId at the top of the list after removing
        /// any item already showing it. Nothing changes while existing reports are being checked
        /// unless ignoreChecker is set, or when the cache holds no such report.
        /// </summary>
        public static async Task AddPendingReport(InfiniteScrollCollection<ComplianceSubmitted> compliances, int pendingNotificationId, bool ignoreChecker, bool isCheckingExistingReports)
        {
            // the checker will prevent infinite loading
            if (isCheckingExistingReports && !ignoreChecker)
            {
                return;
            }

            var pendingReport = await CachedData.Instance.CachedIncidentReport.Report(pendingNotificationId, ReportType.All);

            if (pendingReport == null)
            {
                return;
            }

            // explicitly remove if already existing
            if (pendingReport.ComplianceID == 0)
            {
                // The report is not yet uploaded, so its only earlier copy is the item with the
                // same NotificationID. That item may be absent, and the emptiness check runs when
                // the queued action runs, not now.
                var pendingCompliance = compliances.FirstOrDefault(ir => ir.NotificationID == pendingReport.NotificationID);

                Device.BeginInvokeOnMainThread(() =>
                {
                    if (compliances.Any())
                    {
                        compliances.Remove(pendingCompliance);
                    }
                });
            }

            // A zero compliance id is shared by other unsent items, so only a real compliance id is
            // matched here.
            var compliance = compliances.FirstOrDefault(ir => pendingReport.ComplianceID != 0 && ir.ComplianceID == pendingReport.ComplianceID);

            if (compliance != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (compliances.Any())
                    {
                        compliances.Remove(compliance);
                    }
                });
            }

            // The success check and the insert share one queued action, so a report already marked
            // Success loses its cache entry and is shown with NotificationID 0.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // probably the pending report is a success and cache has not yet updated
                await CheckSuccessPendingReportCopy(pendingReport);

                compliances.Insert(0, pendingReport);
            });
        }

        /// <summary>
        /// Replaces the list item for failedNotificationId with the current cached copy at the top.
        /// If no item has that id nothing changes; if the cache no longer holds the report, the
        /// item is only removed.
        /// </summary>
        public static async Task UpdatePendingToFailedReport(InfiniteScrollCollection<ComplianceSubmitted> compliances, int failedNotificationId)
        {
            var compliance = compliances.FirstOrDefault(ir => ir.NotificationID == failedNotificationId);

            if (compliance == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                compliances.Remove(compliance);
            });

            var failedCompliance = await CachedData.Instance.CachedIncidentReport.Report(failedNotificationId, ReportType.All);

            if (failedCompliance == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                compliances.Insert(0, failedCompliance);
            });
        }

        /// <summary>
        /// Affects only a report whose UploadStatus is Success: its cache entry is deleted and its
        /// in-memory NotificationID is set to 0.
        /// </summary>
        private static async Task CheckSuccessPendingReportCopy(Compliance pendingReport)
        {
            if (pendingReport.UploadStatus != IncidentReporUploadStatus.Success)
            {
                return;
            }

            await CachedData.Instance.CachedIncidentReport.RemoveReport(pendingReport.NotificationID);

            pendingReport.NotificationID = 0;
        }

        /// <summary>
        /// Builds the first page: cached reports come first, in reverse cache order, followed by
        /// the server reports that no cached report matched. Successful entries are purged from the
        /// cache on every call, including calls for later pages, which are returned unchanged. Any
        /// exception returns submittedReport as it stands, which may already have had items removed
        /// by the loop.
        /// </summary>
        public static async Task<List<ComplianceSubmitted>> LoadFailedReports(List<ComplianceSubmitted> submittedReport, bool isInitialPage, ReportType reportType)
        {
            await CachedData.Instance.CachedIncidentReport.RemoveAllSuccessReport();

            if (isInitialPage == false)
            {
                return submittedReport;
            }

            try
            {
                // The cache is read twice. This first pass updates statuses and deletes
                // duplicates, and the second read below picks up those changes.
                var failedReports = (await CachedData.Instance.CachedIncidentReport.Reports(reportType)).Select(c => (ComplianceSubmitted)c).ToList();

                failedReports.Reverse();

                // This is the same list object as submittedReport, so the RemoveAll in the loop
                // also narrows the duplicate checks for later cached reports and changes the
                // caller's list.
                var uploadedCompliance = submittedReport;

                foreach (var failedReport in failedReports)
                {
                    if (failedReport.DateCreated != null)
                    {
                        var exceedPendingMinutes = (DateTime.Now - failedReport.DateCreated.Value).TotalMinutes > PENDING_UPLOAD_MINUTES_VALIDITY;

                        if (exceedPendingMinutes)
                        {
                            // update the status from pending to failed
                            failedReport.UploadStatus = IncidentReporUploadStatus.Failed;

                            await CachedData.Instance.CachedIncidentReport.UpdateStatus(failedReport.NotificationID, IncidentReporUploadStatus.Failed);
                        }

                        // A cached report counts as already on the server when a server report has
                        // the same template, employee and creation time. It also counts when a
                        // server report has the same template and the same non-null modifier and
                        // modification time. Such an entry is deleted from the cache and skipped,
                        // so it is absent from the second read.
                        var anyDuplicateSubmittedReport = submittedReport.Any(sr => sr.ComplianceFormTemplateId == failedReport.ComplianceFormTemplateId && sr.EmployeeID == failedReport.EmployeeID && sr.DateCreated == failedReport.DateCreated);
                        var anyDuplicateUploadedReport = submittedReport.Any(sr => sr.ComplianceFormTemplateId == failedReport.ComplianceFormTemplateId && sr.ModifiedBy != null && sr.ModifiedBy == failedReport.ModifiedBy && sr.ModifiedDate != null && sr.ModifiedDate == failedReport.ModifiedDate);

                        if (anyDuplicateSubmittedReport || anyDuplicateUploadedReport)
                        {
                            await CachedData.Instance.CachedIncidentReport.RemoveReport(failedReport.NotificationID);
                            continue;
                        }
                    }
                    else
                    {
                        // prepend new prop, hence we add delayed data of current time
                        failedReport.DateCreated = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

                        // update the status from pending to failed
                        failedReport.UploadStatus = IncidentReporUploadStatus.Failed;

                        // A report with no creation date is stamped with the current time cut to
                        // whole seconds and marked Failed at once, without the age test or the
                        // duplicate checks. Only the status is passed to the cache here.
                        await CachedData.Instance.CachedIncidentReport.UpdateStatus(failedReport.NotificationID, IncidentReporUploadStatus.Failed);
                    }

                    // remove all successful report to avoid duplicate
                    uploadedCompliance.RemoveAll(c => c.ComplianceID == failedReport.ComplianceID);
                }

                // Example: cache entries A, B, C, where B matches a server report, and server list
                // S1, S2, where S2 shares C's ComplianceID. The result is C, A, S1.
                var pendingReports = (await CachedData.Instance.CachedIncidentReport.Reports(reportType)).Select(c => (ComplianceSubmitted)c).ToList();

                pendingReports.Reverse();

                // pending report should above uploaded
                pendingReports.AddRange(uploadedCompliance);

                submittedReport = pendingReports;

                return submittedReport;
            }
            catch (Exception)
            {
                return submittedReport;
            }
        }

        /// <summary>
        /// Manager-list form of UpdatePendingToFailedReport. Items are matched through
        /// IncidentReport.NotificationID, and the cached copy is reinserted in a new view model
        /// built with the IIncidentReportFormService from DependencyService.
        /// </summary>
        public static async Task UpdatePendingToFailedReport(InfiniteScrollCollection<ManagerIncidentReportItemViewModel> compliances, int failedNotificationId)
        {
            var compliance = compliances.FirstOrDefault(ir => ir.IncidentReport.NotificationID == failedNotificationId);

            if (compliance == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                compliances.Remove(compliance);
            });

            var failedCompliance = await CachedData.Instance.CachedIncidentReport.Report(failedNotificationId, ReportType.All);

            if (failedCompliance == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                compliances.Insert(0, new ManagerIncidentReportItemViewModel(failedCompliance, DependencyService.Get<IIncidentReportFormService>()));
            });
        }

        /// <summary>
        /// Manager-list form of UpdatePendingToSuccessReport. A report with no PatrolSiteId is
        /// ignored for a PatrolSite list, and one with a PatrolSiteId is ignored for a Site list;
        /// any other reportType lets it through.
        /// </summary>
        public static async Task UpdatePendingToSuccessReport(InfiniteScrollCollection<ManagerIncidentReportItemViewModel> compliances, Compliance compliance, ReportType reportType)
        {
            // prevent this condition: if cache status is patrol site and the current manager report is site or vice versa
            if ((compliance.PatrolSiteId.HasValue == false && reportType == ReportType.PatrolSite) || compliance.PatrolSiteId.HasValue && reportType == ReportType.Site)
            {
                return;
            }

            var successPendingReport = compliances.FirstOrDefault(c => c.IncidentReport.NotificationID == compliance.NotificationID);

            if (successPendingReport != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    compliances.Remove(successPendingReport);
                });
            }

            var pendingNotificationId = compliance.NotificationID;

            compliance.NotificationID = 0;
            compliance.LocalReferenceComplianceID = 0;

            Device.BeginInvokeOnMainThread(() =>
            {
                compliances.Insert(0, new ManagerIncidentReportItemViewModel(compliance, DependencyService.Get<IIncidentReportFormService>()));
            });

            await CachedData.Instance.CachedIncidentReport.RemoveReport(pendingNotificationId);
        }

        /// <summary>
        /// Manager-list form of AddPendingReport. It reads the cache with the given reportType
        /// rather than ReportType.All, so a report of another type is not found and nothing
        /// changes.
        /// </summary>
        public static async Task AddPendingReport(InfiniteScrollCollection<ManagerIncidentReportItemViewModel> compliances, int pendingNotificationId, bool ignoreChecker, bool isCheckingExistingReports, ReportType reportType)
        {
            // the checker will prevent infinite loading
            if (isCheckingExistingReports && !ignoreChecker)
            {
                return;
            }

            var pendingReport = await CachedData.Instance.CachedIncidentReport.Report(pendingNotificationId, reportType);

            if (pendingReport == null)
            {
                return;
            }

            // explicitly remove if already existing
            if (pendingReport.ComplianceID == 0)
            {
                var pendingCompliance = compliances.FirstOrDefault(ir => ir.IncidentReport.NotificationID == pendingReport.NotificationID);

                Device.BeginInvokeOnMainThread(() =>
                {
                    if (compliances.Any())
                    {
                        compliances.Remove(pendingCompliance);
                    }
                });
            }

            var compliance = compliances.FirstOrDefault(ir => pendingReport.ComplianceID != 0 && ir.IncidentReport.ComplianceID == pendingReport.ComplianceID);

            if (compliance != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (compliances.Any())
                    {
                        compliances.Remove(compliance);
                    }
                });
            }

            // As in the other overload, the success check runs before the insert inside the same
            // queued action.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // probably the pending report is a success and cache has not yet updated
                await CheckSuccessPendingReportCopy(pendingReport);

                compliances.Insert(0, new ManagerIncidentReportItemViewModel(pendingReport, DependencyService.Get<IIncidentReportFormService>()));
            });
        }
    }
}

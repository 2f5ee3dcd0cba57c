/*
 * Keeps compliance reports in Akavache's LocalMachine blob cache under two keys: the whole report
 * list as one object, and a single occurrence report on its own. Each change to the list reads it
 * through Reports, edits it in memory and writes the whole list back. Reports whose template id
 * matches the digital occurrence template skip the list and go to the single-report key instead.
 * Lookups by notification number fall back from the list to that single report. A status of
 * Success on a listed report sends a MessagingCenter message carrying its notification number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Xamarin.Forms;
using static GalbeRio.Common.Constants;
using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.Helpers
{
    public class CachedIncidentReport
    {
        /// <summary>
        /// Key under which the full List&lt;Compliance&gt; is stored and replaced as one object on
        /// every write.
        /// </summary>
        private const string IncidentReportTypeKey = "compliance";
        /// <summary>
        /// Key holding at most one occurrence report, kept apart from the list.
        /// </summary>
        private const string IncidentReportOccurenceTypeKey = "compliance_occurrence";


        /// <summary>
        /// Filters on whether PatrolSiteId is set; for reports with PatrolSiteId 5 and null,
        /// PatrolSite yields the first and Site the second.
        /// </summary>
        public async Task<List<Compliance>> Reports(ReportType reportType = ReportType.All)
        {
            try
            {
                List<Compliance> compliances = await BlobCache.LocalMachine.GetObject<List<Compliance>>(IncidentReportTypeKey);

                switch (reportType)
                {
                    case ReportType.All:
                        // Returns the loaded list itself, which the update methods modify and
                        // insert back.
                        return compliances;
                    case ReportType.PatrolSite:
                        return compliances.Where(c => c.PatrolSiteId.HasValue).ToList(); //patrol site
                    case ReportType.Site:
                        return compliances.Where(c => !c.PatrolSiteId.HasValue).ToList(); //common site
                }
            }
            catch (KeyNotFoundException) { }

            // Reached when the list key is missing or reportType matches no case, so callers can
            // always add to the result and write it back.
            return new List<Compliance>();
        }


        public async Task<Compliance> Report(int notificationID, ReportType reportType = ReportType.All)
        {
          // Returns null when nothing matches; the upsert below keeps one entry per notification
          // number.
          return (await Reports(reportType)).Where(c => c.NotificationID == notificationID).FirstOrDefault();
        }

        public async Task<Compliance> ReportsOrDOL(int notificationID, ReportType reportType = ReportType.All)
        {
            var result = await Reports(reportType);
            // Falls back to the occurrence log when no report in the filtered list has this
            // number.
            var report = result.FirstOrDefault(c => c.NotificationID == notificationID);
            if(report != null) return report;
          
            var dol = await OccurrenceReport();
            // Only the single stored occurrence is checked, and it is returned only when its
            // number matches.
            return dol != null && dol.NotificationID == notificationID ? dol :null;
        }

        public async Task AddOrUpdateIncidentReport(Compliance compliance)
        {
            //for DOL
            if (compliance.ComplianceFormTemplateId == UserDefaultsManager.IncidentReport.DigitalOccurenceTemplateId)
            {
                await AddOrUpdateIncidentReportDOL(compliance);
                return;
            }

            List<Compliance> reports = await Reports(ReportType.All);

            // Replacing the entry instead of editing it keeps notification numbers unique; the new
            // report goes to the end of the list.
            if (reports.FirstOrDefault(x => x.NotificationID == compliance.NotificationID) != null)
            {
                reports.RemoveAll(element => element.NotificationID == compliance.NotificationID); //Delete incident report
            }

            reports.Add(compliance); //Add current incident report
                                     //Cache Reports
            await BlobCache.LocalMachine.InsertObject<List<Compliance>>(IncidentReportTypeKey, reports);
        }

        public async Task UpdateStatus(int notificationID, IncidentReporUploadStatus status)
        {
            List<Compliance> reports = await Reports(ReportType.All);
            var report = reports.FirstOrDefault(x => x.NotificationID == notificationID);
            // Does nothing when no cached report has this notification number.
            if (report == null) return;
            // The change is made on the loaded object, so writing the same list back below stores
            // it.
            report.UploadStatus = status;

            if (status == IncidentReporUploadStatus.Success)
            {
                // The message carries only the notification number and is sent before the list is
                // written back.
                MessagingCenter.Send<object, int>(this, MessagingCenterKey.IncidentReportSuccessUI.ToString(),
                       report.NotificationID);
            }

            await BlobCache.LocalMachine.InsertObject<List<Compliance>>(IncidentReportTypeKey, reports);

        }

        public async Task RemoveReport(int notificationId)
        {
            List<Compliance> reports = await Reports(ReportType.All);
            reports.RemoveAll(element => element.NotificationID == notificationId); //Delete incident report
            await BlobCache.LocalMachine.InsertObject<List<Compliance>>(IncidentReportTypeKey, reports);
        }

        public async Task RemoveAll()
        {
            // Both keys are cleared because the list and the occurrence report are stored
            // separately.
            await BlobCache.LocalMachine.Invalidate(IncidentReportTypeKey);
            await BlobCache.LocalMachine.Invalidate(IncidentReportOccurenceTypeKey);
        }

        public async Task<bool> CheckExistingReport(int complianceId)
        {
            // Matches on ComplianceID, unlike the other lookups, which use NotificationID.
            var report = (await Reports(ReportType.All)).Where(x => x.ComplianceID == complianceId);
            return report != null && report.Any();
        }

        public async Task RemoveAllSuccessReport()
        {
            // Collects numbers first because each RemoveReport reloads and rewrites the whole
            // list; three successful reports mean three full writes.
            var ids = (await Reports(ReportType.All)).Where(x => x.UploadStatus == IncidentReporUploadStatus.Success).Select(r => r.NotificationID).ToList();
            if (ids == null) return;
            foreach (int notificationId in ids)
            {
                await RemoveReport(notificationId);
            }
        }

        public async Task<Compliance> OccurrenceReport()
        {
            try
            {
                // A missing key is turned into null by the catch below.
                return await BlobCache.LocalMachine.GetObject<Compliance>(IncidentReportOccurenceTypeKey);
            }
            catch (KeyNotFoundException)
            {
            }

            return null;
        }

        public async Task<bool> HasOccurrenceReport(int notificationId)
        {
            try
            {
                var report = await OccurrenceReport();
                return report != null && report.NotificationID == notificationId;
            }
            catch (KeyNotFoundException)
            {
            }
            return false;
        }

        /// <summary>
        /// A successful occurrence is blanked out; any other status replaces whatever occurrence was
        /// held, so only one is kept.
        /// </summary>
        private async Task AddOrUpdateIncidentReportDOL(Compliance compliance)
        {
            //override if it has digital occurrence in progress

            if (compliance.UploadStatus == IncidentReporUploadStatus.Success)
            {
                Compliance deleteCompliance = null;
                // Stores null under the key rather than removing the key.
                await BlobCache.LocalMachine.InsertObject<Compliance>(IncidentReportOccurenceTypeKey, deleteCompliance);
            }
            else
            {
                await BlobCache.LocalMachine.InsertObject<Compliance>(IncidentReportOccurenceTypeKey, compliance);
            }
        }

        public async Task UpdateStatusDOL(IncidentReporUploadStatus status)
        {
            // When no occurrence report is held, nothing is written.
            var report = await OccurrenceReport();
            if (report != null)
            {
                report.UploadStatus = status;
                await BlobCache.LocalMachine.InsertObject<Compliance>(IncidentReportOccurenceTypeKey, report);
            }
        }
    }
}

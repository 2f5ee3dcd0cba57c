/*
 * Derives live-operations display state for one employee's shift from raw shift, clock and
 * welfare-check data. The status getter ranks clock-out, then welfare checks, then clock-in, then
 * the scheduled start against the current time. Welfare-check helpers narrow each response list to
 * its latest entry before status reads them. Note, colour and verification-photo getters compare
 * actual clock times with scheduled ones for display. No value is cached, so every getter
 * recomputes from the current property values each time it is read.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Common.Models.LiveOperations.WelfareCheck;

namespace GalbeRio.Common.Models.LiveOperations
{
    public class MobileGPSTrackingInfo
    {
        public int? PublishedShiftID { get; set; }
        public int? PositionID { get; set; }
        public int? LocationID { get; set; }
        public int ShiftEmployeeID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public DateTime? CalledAt { get; set; }
        public int? CalledBy { get; set; }
        public int? TimesheetPublishedShiftId { get; set; }
        public int? TimesheetEntryID { get; set; }
        public int? TimeClockEntryId { get; set; }
        public DateTime? TimeIn { get; set; }
        public DateTime? TimeOut { get; set; }
        public string Status { get; set; }
        public string InSignatureUrl { get; set; }
        public string OutSignatureUrl { get; set; }
        public string InPhotoUrl { get; set; }
        public string OutPhotoUrl { get; set; }
        public decimal? InLatitude { get; set; }
        public decimal? InLongitude { get; set; }
        public decimal? OutLatitude { get; set; }
        public decimal? OutLongitude { get; set; }
        public int? InEnteredById { get; set; }
        public int? OutEnteredById { get; set; }
        public int? EntryTypeId { get; set; }
        public bool? IsClockInOffSite { get; set; }
        public bool? IsClockOutOffSite { get; set; }
        public string PositionName { get; set; }
        public string LocationName { get; set; }
        public int EmployeeID { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string KnownAsFirstName { get; set; }
        public string KnownAsLastName { get; set; }
        public string SubcontractorAbbreviation { get; set; }
        public string Mobile { get; set; }
        public string CalledByFullName { get; set; }
        public string CovidResponses { get; set; }
        /// <summary>
        /// When set, the status getter converts this to local time and uses it in place of
        /// StartTime; the note and colour getters still use StartTime.
        /// </summary>
        public DateTimeOffset? StartTimeTZ { get; set; }
        public DateTimeOffset? EndTimeTZ { get; set; }
        public string InEnteredByFullName { get; set; }
        public string OutEnteredByFullName { get; set; }
        /// <summary>
        /// Each list may be null; the welfare getters use null-conditional calls and treat a null
        /// list as having no responses.
        /// </summary>
        public List<WelfareCheckResponseValue> WelfareCheckResponses { get; set; }
        public List<WelfareCheckResponseValue> WelfareCheckNotifResponses { get; set; }
        public List<TimeClockEntryCustomIDValueViewModel> CustomIDValues { get; set; }

        /// <summary>
        /// Returns at most two entries: the SMS response with the highest WelfareCheckId, then the
        /// push-notification response with the highest WelfareCheckId. An empty or null list adds
        /// nothing. For example, SMS IDs 4 and 9 with no notification list gives a single entry,
        /// the one with ID 9.
        /// </summary>
        public List<WelfareCheckResponseValue> LastWelfareCheckReponses
        {
            get
            {
                var welfareChecks = new List<WelfareCheckResponseValue>();
                var lastSmsResponse = WelfareCheckResponses?.OrderByDescending(r => r.WelfareCheckId).FirstOrDefault();
                var lastNotifResponse = WelfareCheckNotifResponses?.OrderByDescending(r => r.WelfareCheckId).FirstOrDefault();
                if (lastSmsResponse != null)
                {
                    welfareChecks.Add(lastSmsResponse);
                }
                if (lastNotifResponse != null)
                {
                    welfareChecks.Add(lastNotifResponse);
                }

                return welfareChecks;
            }
        }

        /// <summary>
        /// Merges the follow-ups of the latest push-notification response first, then those of the
        /// latest SMS response. Each response is picked by its lower-cased Type matching a
        /// constant, not by which source list it came from. A response with null FollowUps
        /// contributes nothing.
        /// </summary>
        public List<WelfareCheckFollowUp> LastWelfareCheckResponseFollowUps
        {
            get
            {
                var followups = new List<WelfareCheckFollowUp>();

                var lastWelfareCheckNotifResponse = LastWelfareCheckReponses
                    .Where(r => r.Type.ToLower() == Constants.WELFARE_CHECK_RESPONSE_PUSH_NOTIFICATION_KEY)
                    .FirstOrDefault();
                if (lastWelfareCheckNotifResponse?.FollowUps != null)
                {
                    followups.AddRange(lastWelfareCheckNotifResponse.FollowUps);
                }

                var lastWelfareCheckSmsResponse = LastWelfareCheckReponses
                    .Where(r => r.Type.ToLower() == Constants.WELFARE_CHECK_RESPONSE_SMS_KEY)
                    .FirstOrDefault();
                if (lastWelfareCheckSmsResponse?.FollowUps != null)
                {
                    followups.AddRange(lastWelfareCheckSmsResponse.FollowUps);
                }

                return followups;
            }
        }

        /// <summary>
        /// Appends the subcontractor abbreviation in parentheses, such as "Name (ABC)". An empty
        /// abbreviation still leaves the space after the name.
        /// </summary>
        public string FullName
        {
            get
            {
                string subCont = SubcontractorAbbreviation.Length == 0 ? string.Empty : $"({SubcontractorAbbreviation})";
                return $"{Name} {subCont}";
            }
        }

        /// <summary>
        /// Builds up to three entries in a fixed order: signature, photo, then location. An empty
        /// URL string skips its entry. The location entry is added only when both coordinates are
        /// present.
        /// </summary>
        public List<VerificationPhotoDetail> InPhotoURls
        {
            get
            {
                var list = new List<VerificationPhotoDetail>();
                if (InSignatureUrl.Length > 0)
                {
                    var ver = new VerificationPhotoDetail
                    {
                        PhotoUrl = InSignatureUrl,
                        Title = "Clock In Signature",
                        Type = VerificationPhotoDetailType.SignaturePhoto,
                    };
                    list.Add(ver);
                }
                if (InPhotoUrl.Length > 0)
                {
                    var ver = new VerificationPhotoDetail
                    {
                        PhotoUrl = InPhotoUrl,
                        Title = "Clock In Photo",
                        Type = VerificationPhotoDetailType.CapturePhoto,
                    };
                    list.Add(ver);
                }
                if (InLatitude != null && InLongitude != null)
                {
                    var ver = new VerificationPhotoDetail
                    {
                        PhotoUrl = $"{InLatitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)},{InLongitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}",
                        Title = "Clock In Location Capture",
                        Type = VerificationPhotoDetailType.CaptureLocationPhoto,
                    };
                    list.Add(ver);
                }

                return list;
            }
        }

        /// <summary>
        /// Mirrors InPhotoURls using the clock-out signature, photo and coordinates.
        /// </summary>
        public List<VerificationPhotoDetail> OutPhotoURls
        {
            get
            {
                var list = new List<VerificationPhotoDetail>();
                if (OutSignatureUrl.Length > 0)
                {
                    var ver = new VerificationPhotoDetail
                    {
                        PhotoUrl = OutSignatureUrl,
                        Title = "Clock Out Signature",
                        Type = VerificationPhotoDetailType.SignaturePhoto,
                    };
                    list.Add(ver);
                }
                if (OutPhotoUrl.Length > 0)
                {
                    var ver = new VerificationPhotoDetail
                    {
                        PhotoUrl = OutPhotoUrl,
                        Title = "Clock Out Photo",
                        Type = VerificationPhotoDetailType.CapturePhoto,
                    };
                    list.Add(ver);
                }
                if (OutLatitude != null && OutLongitude != null)
                {
                    var ver = new VerificationPhotoDetail
                    {
                        PhotoUrl = $"{OutLatitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)},{OutLongitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}",
                        Title = "Clock Out Location Capture",
                        Type = VerificationPhotoDetailType.CaptureLocationPhoto,
                    };
                    list.Add(ver);
                }

                return list;
            }
        }

        /// <summary>
        /// Order decides precedence. A clock-out beats any welfare state, and an unanswered welfare
        /// check beats a plain clocked-in state.
        /// </summary>
        public MobileGPSTrackingStatus MobileGPSTrackingStatus
        {
            get
            {
                // Captured once, so both start-time comparisons below use the same instant.
                DateTime now = DateTime.Now;

                if (IsClockOutOffSite != null && IsClockOutOffSite.Value)
                    return MobileGPSTrackingStatus.ClockedOutOffSite;
                if (TimeOut != null)
                    return MobileGPSTrackingStatus.ClockedOut;

                // Threshold on the combined follow-up count, summed across the latest SMS and
                // notification responses.
                var welfareChecksForMissedWelfareCheck = 6;

                // Welfare checks decide the status only when nothing at all was answered. If any
                // response or follow-up has a response, control falls through to the clock-in
                // checks.
                if (LastWelfareCheckReponses.Count != 0)
                {
                    var hasWelfareCheckResponse = LastWelfareCheckReponses.Any(r => r.HasResponse);
                    var hasWelfareCheckFollowupResponse = LastWelfareCheckResponseFollowUps.Any(r => r.HasResponse);

                    // For example, no answers with six or more follow-ups gives
                    // MissedWelfareCheck, while no answers with two follow-ups gives
                    // CheckingWelfare at the next check.
                    if (!hasWelfareCheckResponse && ! hasWelfareCheckFollowupResponse && LastWelfareCheckResponseFollowUps.Count >= welfareChecksForMissedWelfareCheck)
                    {
                        return MobileGPSTrackingStatus.MissedWelfareCheck;
                    }

                    if (!hasWelfareCheckResponse && !hasWelfareCheckFollowupResponse && LastWelfareCheckResponseFollowUps.Count < welfareChecksForMissedWelfareCheck)
                    {
                        return MobileGPSTrackingStatus.CheckingWelfare;
                    }
                }

                if (TimeIn != null && TimeOut == null)
                {
                    // An off-site flag yields ClockedIn. A null or false flag yields
                    // ClockedInOnSite.
                    if (IsClockInOffSite != null && IsClockInOffSite.Value)
                        return MobileGPSTrackingStatus.ClockedIn;
                    return MobileGPSTrackingStatus.ClockedInOnSite;
                }

                DateTime startTimeActual = !StartTimeTZ.HasValue ? StartTime : StartTimeTZ.Value.LocalDateTime;

                // Reached only with no clock-in. A start still ahead means awaiting clock-in, and
                // a start already passed means a missed clock-in.
                if (startTimeActual > now)
                    return MobileGPSTrackingStatus.AwaitingClockIn;
                if (startTimeActual < now)
                    return MobileGPSTrackingStatus.MissedClockIn;
                // Only an exact tick-for-tick match between start time and now reaches this.
                return MobileGPSTrackingStatus.Unknown;
            }
        }

        public string StatusText
        {
            get
            {
                // Maps each status to its label constant. Any enum value without a case returns an
                // empty string.
                switch (this.MobileGPSTrackingStatus)
                {
                    case MobileGPSTrackingStatus.Unknown:
                        return Constants.LIVE_OPERATION_UNKNOWN_STATUS_LABEL;
                    case MobileGPSTrackingStatus.AwaitingClockIn:
                        return Constants.LIVE_OPERATION_AWAITING_CLOCK_IN_LABEL;
                    case MobileGPSTrackingStatus.MissedClockIn:
                        return Constants.LIVE_OPERATION_MISSED_CLOCK_IN_LABEL;
                    case MobileGPSTrackingStatus.ClockedIn:
                        return Constants.LIVE_OPERATION_CLOCKED_IN_LABEL;
                    case MobileGPSTrackingStatus.ClockedInOnSite:
                        return Constants.LIVE_OPERATION_CLOCKED_IN_ON_SITE_LABEL;
                    case MobileGPSTrackingStatus.ClockedOut:
                        return Constants.LIVE_OPERATION_CLOCKED_OUT_LABEL;
                    case MobileGPSTrackingStatus.ClockedOutOffSite:
                        return Constants.LIVE_OPERATION_CLOCKED_OUT_OFF_SITE_LABEL;
                    case MobileGPSTrackingStatus.CheckingWelfare:
                        return Constants.LIVE_OPERATION_CHECKING_WELFARE_LABEL;
                    case MobileGPSTrackingStatus.MissedWelfareCheck:
                        return Constants.LIVE_OPERATION_MISSED_WELFARE_CHECK_LABEL;
                    default:
                        return string.Empty;
                }
            }
        }

        public string StartTimeNote
        {
            get
            {
                return GetShiftTimeNote("start");
            }
        }
        public string EndTimeNote
        {
            get
            {
                return GetShiftTimeNote("end");
            }
        }

        /// <summary>
        /// Visible only when GetShiftTimeNote produced text, meaning there is a clock time and a
        /// difference of at least one whole minute.
        /// </summary>
        public bool IsStartTimeNoteVisible
        {
            get
            {
                return !string.IsNullOrEmpty(StartTimeNote);
            }
        }

        public bool IsEndTimeNoteVisible
        {
            get
            {
                return !string.IsNullOrEmpty(EndTimeNote);
            }
        }

        /// <summary>
        /// "start" compares TimeIn with StartTime, and "end" compares TimeOut with EndTime. A
        /// missing time returns an empty string. Any other type string leaves the span at zero,
        /// which also returns empty. Seconds are ignored.
        /// </summary>
        private string GetShiftTimeNote(string type)
        {
            TimeSpan ts = new TimeSpan();
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            if (type.Equals("start"))
                if (this.TimeIn.HasValue)
                    ts = this.TimeIn.Value - this.StartTime;
                else
                    return string.Empty;
            else if (type.Equals("end"))
                if (this.TimeOut.HasValue && this.EndTime.HasValue)
                    ts = this.TimeOut.Value - this.EndTime.Value;
                else
                    return string.Empty;
            bool hasMinutes = false;
            // A negative span means the clock time came before the scheduled time, so the
            // magnitude is taken with Negate and labelled "early".
            if (ts.Ticks < 0)
            {
                // For example, TimeIn 08:50 against a 09:00 start gives -10 minutes. The hour part
                // is skipped and the result is "10 min early".
                if ((int)ts.Negate().TotalHours > 0)
                {
                    stringBuilder.Append($"{ts.Negate().Hours.ToString("#0")} hr ");
                    hasMinutes = true;
                }

                if (ts.Negate().Minutes > 0)
                {
                    stringBuilder.Append($"{ts.Negate().Minutes.ToString("0")} min ");
                    hasMinutes = true;
                }

                // The suffix is written only when an hour or minute part was appended, so a
                // sub-minute difference yields an empty note.
                if (hasMinutes)
                {
                    stringBuilder.Append("early");
                }
            }
            else
            {
                // For example, TimeIn 10:20 against a 09:00 start gives "1 hr 20 min late".
                if ((int)ts.TotalHours > 0)
                {
                    stringBuilder.Append($"{ts.Hours.ToString("#0")} hr ");
                    hasMinutes = true;
                }

                if (ts.Minutes > 0)
                {
                    stringBuilder.Append($"{ts.Minutes.ToString("0")} min ");
                    hasMinutes = true;
                }

                if (hasMinutes)
                {
                    stringBuilder.Append("late");
                }
            }
          
            return stringBuilder.ToString();
        }

        /// <summary>
        /// White when there is no clock-in. Otherwise the absolute gap in minutes, truncated to an
        /// int, picks the colour.
        /// </summary>
        public Color StartTimeColor
        {
            get
            {
                if (!TimeIn.HasValue)
                    return Color.White;

                int timeDifferences = (int)Math.Abs((TimeIn.Value - StartTime).TotalMinutes);
                return GetColorByTImeSpan(timeDifferences);
            }
        }

        public Color EndTimeColor
        {
            get
            {
                // Both the clock-out and the scheduled end are needed; otherwise the colour is
                // white.
                if (!TimeOut.HasValue || !EndTime.HasValue)
                    return Color.White;

                int timeDifferences = (int)Math.Abs((TimeOut.Value - EndTime.Value).TotalMinutes);
                return GetColorByTImeSpan(timeDifferences);
            }
        }

        /// <summary>
        /// Thresholds are inclusive. For example, 5 minutes gives the first colour, 15 gives the
        /// second, and 16 or more gives the third.
        /// </summary>
        private Color GetColorByTImeSpan(int difference)
        {
            if (difference <= 5)
            {
                return Color.FromHex("#7ED321");
            }
            else if (difference <= 15)
            {
                return Color.FromHex("#F6A623");
            }
            else
            {
                return Color.FromHex("ef3232");
            }
        }
    }
}

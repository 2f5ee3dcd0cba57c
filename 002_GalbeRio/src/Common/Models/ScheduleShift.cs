/*
 * Models a scheduled shift with its location, position, published shift, times, break, notes, day
 * notes, offer details and subcontract details. Two values are derived rather than stored. The
 * confirmation status comes from the nullable IsConfirmed, and the display time text comes from
 * the start and end times together with EndType. EndType is kept as an int and compared with
 * EndTypeEnum members by casting.
 */
using System;
using System.Collections.Generic;
using GalbeRio.Common.Helpers;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.OfferedShift;
using GalbeRio.Common.Models.Renewal;
using GalbeRio.Common.Models.TimeClock;
using GalbeRio.Client.Models;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Common.Models.NFC;

namespace GalbeRio.Common.Models
{
    public class ScheduleShift
    {
        public int Id { get; set; }
        public Location Location { get; set; }
        public PositionModel Position { get; set; }
        public PublishedShift PublishedShift { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int BreakMinutes { get; set; }
        public bool IsPublished { get; set; }
        /// <summary>
        /// Null IsConfirmed gives Pending, true gives Confirmed and false gives Rejected.
        /// </summary>
        public ShiftConfirmationStatus ConfirmationStatus => (IsConfirmed.HasValue) ? (IsConfirmed.Value) ? ShiftConfirmationStatus.Confirmed : ShiftConfirmationStatus.Rejected : ShiftConfirmationStatus.Pending;
        public bool IsPositionSignatureTimeClockEnabled { get; set; }
        public int EndType { get; set; }
        public string DisplayTimeText
        {
            get
            {
                // The formatted end time is built first and replaced only when EndType is not
                // Time. With EndType set to Close, the result is the formatted start time followed
                // by " - Close".
                string shiftToText =  Utils.GetTimeDisplayText(EndTime, true);
                // Any EndType other than Time or Close shows "Required", so a new enum
                // value falls into that branch.
                if (EndType != (int)EndTypeEnum.Time)
                    shiftToText = (EndType == (int)EndTypeEnum.Close) ? "Close" : "Required";
                return Utils.GetTimeDisplayText(StartTime, true) + " - " + shiftToText;
            }
        }

        public bool CanViewNotes { get; set; }
        public string Note { get; set; }
        public string LongNote { get; set; }
        public string PositionNote { get; set; }
        public int DayIndex { get; set; }
        /// <summary>
        /// Feeds ConfirmationStatus above, so leaving it null makes the shift read as Pending.
        /// </summary>
        public bool? IsConfirmed { get; set; }
        public int? ScheduleShiftOfferDetailsID { get; set; }
        public ShiftOfferDetail ScheduleShiftOfferDetail { get; set; }
        public List<ScheduleNoteModel> DayNotes { get; set; }
        public List<PositionCustomIDConfiguration> PositionCustomIdConfigurations { get; set; }
        public bool IsSubcontract { get; set; }
        public string SubcontractName { get; set; }
        public SitePosition SitePosition { get; set; }
    }
}

/*
 * Carries the outcome of a time clock validation: an overall result code, a list of user-level
 * codes, the site that was checked, and flags about off-site and shift-end handling. The
 * overloaded constructors fill in common combinations, and the setters let a result be built step
 * by step as validation proceeds. Any field a constructor does not set keeps its default value;
 * for ResultCode that is the enum's zero value.
 */
using System.Collections.Generic;
using GalbeRio.Common.Models;

namespace GalbeRio.UtilityClass
{
    public class TimeClockValidationResult
    {
        public TimeClockValidationResultCode ResultCode { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add codes without a null check.
        /// </summary>
        public List<TimeClockUserValidationResultCode> TimeClockUserValidationResultCodes { get; set; } = new List<TimeClockUserValidationResultCode>();
        public PositionModel Site { get; set; }
        public TimeClockOffSiteType TimeClockOffSiteType { get; set; }
        public bool UsedPublishedShiftEndTime { get; set; }
        public bool IsClockOutOffSite { get; set; }
        public bool IsSiteValidForCheckingPosition { get; set; }
        
        public TimeClockValidationResult()
        {
        }

        public TimeClockValidationResult(TimeClockValidationResultCode resultCode)
        {
            ResultCode = resultCode;
        }

        public TimeClockValidationResult(TimeClockValidationResultCode resultCode, PositionModel site)
        {
            ResultCode = resultCode;
            Site = site;
        }

        public TimeClockValidationResult(PositionModel site)
        {
            Site = site;
        }

        public TimeClockValidationResult(TimeClockUserValidationResultCode timeClockUserValidationResultCode)
        {
            // Replaces the initial empty list with a list holding this one code.
            TimeClockUserValidationResultCodes = new List<TimeClockUserValidationResultCode> {timeClockUserValidationResultCode};
        }

        public void AddUserValidation(TimeClockUserValidationResultCode timeClockUserValidationResultCode)
        {
            // Rebuilds the list if a caller has set the property to null, so codes can still be
            // added.
            if (TimeClockUserValidationResultCodes == null)
                TimeClockUserValidationResultCodes = new List<TimeClockUserValidationResultCode>();
            TimeClockUserValidationResultCodes.Add(timeClockUserValidationResultCode);
        }

        public void SetValidationResultCode(TimeClockValidationResultCode timeClockValidationResultCode)
        {
            ResultCode = timeClockValidationResultCode;
        }

        public void SetSite(PositionModel site)
        {
            Site = site;
        }
    }
}

/*
 * One shift offer made to an employee, linked to its offer details and schedule publish, with the
 * offering user and the update time.
 */
using System;

namespace GalbeRio.Common.Models.OfferedShift
{
    public class ScheduleShiftStaffOffer
    {
        public int ScheduleShiftStaffOfferId { get; set; }
        public int ScheduleShiftOfferDetailsId { get; set; }
        public int SchedulePublishId { get; set; }
        public int EmployeeId { get; set; }
        /// <summary>
        /// Nullable here and in IsApproved, so an unset outcome stays apart from true or false.
        /// </summary>
        public bool? IsOfferAccepted { get; set; }
        public bool? IsApproved { get; set; }
        public int OfferedBy { get; set; }
        public DateTime UpdatedDatetime { get; set; }
    }
}

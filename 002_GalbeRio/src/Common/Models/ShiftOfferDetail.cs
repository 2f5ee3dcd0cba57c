/*
 * Details of a shift offer: who made it and when, whether the first respondent is hired, and the
 * staff offer itself.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class ShiftOfferDetail
    {
        public int OfferDetailsID { get; set; }
        public int OfferedBy { get; set; }
        public string OfferedByName { get; set; }
        public DateTime OfferedDateTime { get; set; }
        public bool HireFirstRespondent { get; set; }
        public ShiftStaffOrder StaffOffer { get; set; }
    }
}

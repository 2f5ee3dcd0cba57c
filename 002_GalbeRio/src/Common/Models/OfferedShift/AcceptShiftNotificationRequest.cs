/*
 * Request answering shift offers, with one offer ID, a list of offer IDs, a boolean Value and the
 * offer details.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models.OfferedShift
{
    public class AcceptShiftNotificationRequest
    {
        public int StaffOfferID { get; set; }
        public List<int> StaffOfferIDs { get; set; }
        public bool Value { get; set; }
        public List<ShiftOfferDetail> ShiftOfferDetailsDtoList{ get; set; }
    }
}

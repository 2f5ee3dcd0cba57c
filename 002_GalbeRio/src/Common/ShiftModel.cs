/*
 * Data holders for a shift confirmation request. A shift can be named by a single id, by a list of
 * ids, or by id and RowVersion pairs, together with a bool Value and customer ids.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common
{
    public class PublishedShiftIDWithRowVersion
    {
        public int PublishedShiftID { get; set; }
        public Byte[] RowVersion { get; set; }
    }
    public class UpdateShiftConfirmationRequestModel
    {
        public int PublishedShiftId { get; set; }
        public IEnumerable<int> PublishedShiftIds { get; set; }
        public bool Value { get; set; }
        public IEnumerable<int> CustomerIDs { get; set; }
        public int ShiftEmployeeId { get; set; }
        public DateTime UserDateTime { get; set; }
        public IEnumerable<PublishedShiftIDWithRowVersion> PublishedShiftIDWithRowVersions { get; set; }
        public Requestor Requestor { get; set; }
    }
}

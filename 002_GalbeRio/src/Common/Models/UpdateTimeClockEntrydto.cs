/*
 * Bundles the time-clock entries to update with a timesheet note, a customer note, and raw bytes
 * for a signature, a photo and a customer signature.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class UpdateTimeClockEntrydto
    {
        public List<TimeClockEntryDto> Entries { get; set; }
        public TimeSheetNote TimeSheetNote { get; set; }
        public CustomerTimeClockNoteDTO CustomerTimeSheetNote { get; set; }
        public byte[] SignatureByteArray { get; set; }
        public byte[] PhotoByteArray { get; set; }
        public byte[] CustomerSignatureByteArray { get; set; }
    }
}

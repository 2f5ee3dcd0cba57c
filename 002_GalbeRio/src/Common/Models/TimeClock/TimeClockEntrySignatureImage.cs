/*
 * A named signature image held as raw bytes.
 */
namespace GalbeRio.Common.Models.TimeClock
{
    public class TimeClockEntrySignatureImage
    {
        public string Name { get; set; }
        public byte [] ImageData { get; set; }
    }
}

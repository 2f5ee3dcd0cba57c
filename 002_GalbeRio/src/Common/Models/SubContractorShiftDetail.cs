/*
 * Whether a shift was rejected, with the rejecting subcontractor's abbreviation and the reason.
 */
namespace GalbeRio.Common.Models
{
    public class SubContractorShiftDetail
    {
        public bool HasShiftRejection { get; set; }
        public string RejectedBySubconAbbreviation { get; set; }
        public string RejectionReason { get; set; }
    }
}

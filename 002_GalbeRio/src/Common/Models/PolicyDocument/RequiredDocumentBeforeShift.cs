/*
 * Holds only a count of documents required before a shift.
 */
namespace GalbeRio.Common.Models.PolicyDocument
{
    public class RequiredDocumentBeforeShift
    {
        public int RequiredDocumentCount { get; set; }
    }
}

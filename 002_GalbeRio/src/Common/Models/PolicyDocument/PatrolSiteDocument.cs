namespace GalbeRio.Common.Models.PolicyDocument
{
    public class PatrolSiteDocument : PolicyDocumentDetail
    {
        /// <summary>
        /// Document linked to one patrol site.
        /// </summary>
        public int PatrolSiteDocumentId { get; set; }

        public int PatrolSiteId { get; set; }
    }
}

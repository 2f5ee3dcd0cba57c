/*
 * Holds only a patrol site location checkpoint id.
 */
namespace GalbeRio.Common.Models.NFC
{
	public class PatrolSiteNfcPublishDetail
	{
		public int PatrolSiteLocationCheckpointId { get; set; }
	}
}

/*
 * Wraps a Checkpoint to add, with a company id.
 */
namespace GalbeRio.Common.Models.QRCode
{
	public class AddCheckpointRequestDto
	{
		public Checkpoint QRCheckpoint { get; set; }

		public int CompanyId { get; set; }
	}
}

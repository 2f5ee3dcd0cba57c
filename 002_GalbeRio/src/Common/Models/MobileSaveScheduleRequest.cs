/*
 * Pairs a schedule save request with the publish-by-person details sent with it.
 */
namespace GalbeRio.Common.Models
{
	public class MobileSaveScheduleRequest
	{
		public SaveScheduleRequestModel scheduleShift { get; set; }

		public PublishByPersonRequestModel publishDetails { get; set; }
	}
}

/*
 * Pairs a position id with its name, exposing both again as DisplayText and PosId for binding.
 */
using Xamarin.Forms;

namespace GalbeRio.Common.Models
{
	public class PublishByPositionDetailsModel
	{
		public int PositionId { get; set; }

		public string Position { get; set; }

		public string DisplayText => this.Position;

		public int PosId => this.PositionId;
	}
}

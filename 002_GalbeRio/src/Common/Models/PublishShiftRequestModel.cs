/*
 * Defines the common publish request: location, delivery channels, time range, published week,
 * publish type, ids and a skill-override response. The subclasses add employee and shift ids or
 * position ids.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
	public class PublishShiftRequestModel
	{	
		/// <summary>
		/// Defaults to true, so shared shifts are included unless a caller clears it.
		/// </summary>
		public bool IncludeSharedShift { get; set; } = true;

		public int LocationId { get; set; }

		public bool IsMultipleLocation { get; set; }

		public bool IsEmail { get; set; }

		public bool IsMobileSMS { get; set; }

		public bool IsMobileNotification { get; set; }

		public DateTime StartTime { get; set; }

		public DateTime EndTime { get; set; }

		public DateTime PublishedWeek { get; set; }

		public int PublishType { get; set; }

		public List<int> Ids { get; set; }

		public Client.Models.SkillNotMatchOverrideViewResponse SkillMatchOverrideRequest { get; set; }
	}

    public class PublishByPersonRequestModel : PublishShiftRequestModel
	{
		public List<int> EmployeeIds { get; set; }
		public List<int> ScheduleShiftIds { get; set; }
	}

	public class PublishByPositionRequestModel : PublishShiftRequestModel
	{
		public List<int> PositionIds { get; set; }
	}
}

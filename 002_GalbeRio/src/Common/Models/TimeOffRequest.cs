/*
 * Holds a time-off request's approval details, reason, batch id and assigned managers; the
 * nullable approval fields read as null until they are set.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
	public class TimeOffRequest
	{
		public int ID { get; set; }
		public int? ApprovedBy { get; set; }
		public DateTime? Approved { get; set; }
		public string Reason { get; set; }
		public int TimeOffRequestBatchID { get; set; }
		public List<EmployeeDto> AssignedManagers { get; set; }
		public int? ApproverID { get; set; }
	}
}

/*
 * Holds one leave entry for a date, linked by TimeOffRequestID to its TimeOffRequest; LeaveType is
 * nullable.
 */
using System;
namespace GalbeRio.Common.Models
{
	public class LeaveRequestModel
	{
		public int ID { get; set; }
		public int TimeSheetEntryTypeID { get; set; }
		public DateTime Date { get; set; }
		public bool IsDeleted { get; set; }
		public int RevisedBy { get; set; }
		public int TimeOffRequestID { get; set; }
		public TimeOffRequest TimeOffRequest { get; set; }
		public int? LeaveType { get; set; }
	} 

}

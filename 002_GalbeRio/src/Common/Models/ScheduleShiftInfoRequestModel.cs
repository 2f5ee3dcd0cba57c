/*
 * Carries one shift's editable fields in a save request: location, position, times, break,
 * assignee, notes, end option and optional service, pay group, role template and site position
 * ids.
 */
using System;
namespace GalbeRio.Common.Models
{
	public class ScheduleShiftInfoRequestModel
	{
		public int Id { get; set; }
		public int LocationId { get; set; }
		public int PositionId { get; set; }
		public int BreakMinutes { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public DateTime DateSelected { get; set; }
        /// <summary>
        /// EmployeeId and SubcontractorId are both nullable, so a shift can be sent with neither
        /// assignee set.
        /// </summary>
        public int? EmployeeId { get; set; }
        public int? SubcontractorId { get; set; }
		public int? PublishedShiftId { get; set; }
		public bool IsVisibleToStaff { get; set; }
		public string Notes { get; set; }
        public bool CanViewNotes { get; set; }
        public string PositionNote { get; set; }
        public string LongNotes { get; set; }
        public string InternalNotes { get; set; }
        public string CustomerNote { get; set; }
        public string InvoiceNote { get; set; }
        public string PONumber { get; set; }
        public EndTypeEnum EndOption { get; set; }
        public int? ServiceId { get; set; }
        public int? PayGroupId { get; set; }
        public int? RoleTemplateId { get; set; }
        public int? SitePositionId { get; set; }
    }
}

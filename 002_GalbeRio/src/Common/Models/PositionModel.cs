/*
 * Describes a position or site as a selectable list item: its identity, coordinates, time-clock
 * settings, customer, contacts, address, custom questions, role template and sharing flags.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
	public class PositionModel : BaseSelectionModel
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public bool IsCurrentUserAssigned { get; set; }
		public int? ScheduleViewIndex { get; set; }
		/// <summary>
		/// Longitude and Latitude are non-nullable doubles, so an unset location reads as 0.
		/// </summary>
		public double Longitude { get; set; }
		public double Latitude { get; set; }
		public bool IsSignatureTimeClockEnabled { get; set; }
		public List<PositionCustomIDConfiguration> PositionCustomIDConfigurations { get; set; }
		/// <summary>
		/// Null when no maximum distance is configured.
		/// </summary>
		public int? MobileTimeClockMaxDistance { get; set; }
		public string DefaultShortNote { get; set; }
		public int? CustomerID { get; set; }
		public string CustomerName { get; set; }
		public List<SiteContact> SiteContacts { get; set; }
		public Address Address { get; set; }
		public List<Question.Question> CustomQuestion { get; set; }
		public bool IsManagerSignOffEnabled { get; set; }
		public DateTime? LocalTime { get; set; }
		public int? RoleTemplateId { get; set; }
		public Client.Models.ComplianceRoleTemplate.ComplianceRoleTemplate RoleTemplate { get; set; }
		public bool SiteManagingAllowed { get; set; }
		public bool AutoPublishEnabled { get; set; }
		public bool IsShared { get; set; }
		public string PositionName { get; set; }
		public int PositionId { get; set; }
		public int CompanyId { get; set; }
		/// <summary>
		/// Selection lists show Name; the separate PositionName property is not used for display.
		/// </summary>
		public override string SelectionListDisplayText => Name;
	}
}

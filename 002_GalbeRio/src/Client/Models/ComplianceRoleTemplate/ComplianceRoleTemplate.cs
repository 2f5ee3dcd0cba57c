/*
 * A selectable compliance role template whose text in selection lists is its Name. The
 * two-argument constructor sets only the id and name and leaves CompanyId at 0.
 */
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Models.ComplianceRoleTemplate
{
	public class ComplianceRoleTemplate : BaseSelectionModel
	{
		public int RoleTemplateId { get; set; }

		public int CompanyId { get; set; }

		public string Name { get; set; }

		public ComplianceRoleTemplate()
		{
		}

		public ComplianceRoleTemplate(int roleTemplateId, string name)
		{
			RoleTemplateId = roleTemplateId;
			Name = name;
		}
		public override string SelectionListDisplayText => Name;
	}
}

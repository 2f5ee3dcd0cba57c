/*
 * Describes a compliance form template that can appear in a selection list under its form name.
 * Its position, location and patrol site fields are kept locally only.
 */
using Newtonsoft.Json;
using System;

namespace GalbeRio.Common.Models.ComplianceForm
{
    public class ComplianceTemplate: BaseSelectionModel
    {
        public int ComplianceFormTemplateID { get; set; }
        public int CompanyID { get; set; }
        public string FormName { get; set; }
        public string FormType { get; set; }
        public object CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsActive { get; set; }


        /// <summary>
        /// The JSON serializer skips these six context fields, so they are neither sent nor filled
        /// in from responses.
        /// </summary>
        [JsonIgnore]
        public int PositionId { get; set; }
        [JsonIgnore]
        public int LocationId { get; set; }
        [JsonIgnore]
        public string PositionName { get; set; }
        [JsonIgnore]
        public string LocationName { get; set; }
        [JsonIgnore]
        public int PatrolSiteId { get; set; }
        [JsonIgnore]
        public string PatrolSiteName { get; set; }

        public ComplianceTemplateType ComplianceTemplateType { get; set; }

        /// <summary>
        /// Selection lists show FormName unchanged, so a null name gives null text.
        /// </summary>
        public override string SelectionListDisplayText
        {
            get
            {
                return FormName;
            }
        }
    }
}

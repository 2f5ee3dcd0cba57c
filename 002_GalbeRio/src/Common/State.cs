/*
 * A state or region identified by its state and country codes, shown in selection lists by its
 * StateName.
 */
namespace GalbeRio.Common
{
    public class State : GalbeRio.Common.Models.BaseSelectionModel
    {
        public string StateCode { get; set; }
        public string CountryCode { get; set; }
        public string StateName { get; set; }

        public override string SelectionListDisplayText
        {
            get
            {
                return this.StateName;
            }
        }
    }
}

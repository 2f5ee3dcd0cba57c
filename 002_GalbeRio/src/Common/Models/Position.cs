/*
 * A company position with its name, job description, active flag and customer id, shown in
 * selection lists by its PositionName.
 */
namespace GalbeRio.Common.Models
{
    public class Position : BaseSelectionModel
    {
        public int PositionID { get; set; }
        public int CompanyID { get; set; }
        public string PositionName { get; set; }
        public string JobDescription { get; set; }
        public bool IsActive { get; set; }
        public int CustomerId { get; set; }

        public override string SelectionListDisplayText
        {
            get
            {
                return this.PositionName;
            }
        }
    }
}

/*
 * A break-length option for selection lists, whose display text is the Minute string as stored.
 */
namespace GalbeRio.Common.Models.StaffTimeSheet
{
    public class BreakMinute : BaseSelectionModel
    {
        public string Minute { get; set; }
        public override string SelectionListDisplayText
        {
            get
            {
                return Minute;
            }
        }
    }
}

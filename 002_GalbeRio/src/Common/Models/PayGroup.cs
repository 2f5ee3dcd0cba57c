/*
 * Selectable pay group: the constructor sets the ID and the name, and the name is the text shown
 * in selection lists.
 */
namespace GalbeRio.Common.Models
{
    public class PayGroup : BaseSelectionModel
    {
        public int PayGroupId { get; set; }
        public string PayGroupName { get; set; }
        public override string SelectionListDisplayText => PayGroupName;

        public PayGroup(int payGroupId, string payGroupName)
        {
            PayGroupId = payGroupId;
            PayGroupName = payGroupName;
        }
    }
}

/*
 * Selectable customer rate: the constructor sets both the ID and the name, and the name is also
 * the text shown in selection lists.
 */
namespace GalbeRio.Common.Models
{
    public class CustomerRate : BaseSelectionModel
    {
        public int CustomerRateId { get; set; }
        public string CustomerRateName { get; set; }
        public override string SelectionListDisplayText => CustomerRateName;
        public CustomerRate(int customerRateId, string customerRateName)
        {
            CustomerRateId = customerRateId;
            CustomerRateName = customerRateName;
        }
    }
}

/*
 * A patrol site belonging to a customer and a company. It holds an address, two reference numbers,
 * the expected time on site and an active flag, and selection lists show its Name.
 */
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Models.PatrolSites
{
    public class PatrolSite : BaseSelectionModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int CustomerId { get; set; }
        public int CompanyId { get; set; }
        public int AddressId { get; set; }
        public string ReferenceNumber1 { get; set; }
        public string Referencenumber2 { get; set; }

        public int ExpectedTimeOnSite { get; set; }

        public bool IsActive { get; set; }
        public Address Address { get; set; }

        public override string SelectionListDisplayText => Name;
    }
}

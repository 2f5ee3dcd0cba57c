/*
 * Data holder for bank account fields and a tax number, along with the attachments that go with
 * them.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class BankTaxInformation
    {
        public int BankTaxInformationID { get; set; }
        public string BankName { get; set; }
        public string AccountName { get; set; }
        public string BSBNumber { get; set; }
        public string AccountNumber { get; set; }
        public string TaxFileNumber { get; set; }
        public List<Attachment> Attachments { get; set; }
    }
}

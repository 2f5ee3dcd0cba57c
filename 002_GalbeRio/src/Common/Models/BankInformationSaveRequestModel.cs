/*
 * Bundles an employee ID, that employee's bank and tax details, and the attachments to delete into
 * one save request; the constructor copies its three arguments into the settable properties
 * unchanged.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class BankInformationSaveRequestModel
    {
        public BankInformationSaveRequestModel(int employeeId, BankTaxInformation bankTaxInformation, List<Attachment> attachmentsToBeDelete)
        {
            EmployeeId = employeeId;
            BankTaxInformation = bankTaxInformation;
            AttachmentsToBeDelete = attachmentsToBeDelete;
        }

        public int EmployeeId { get; set; }
        public BankTaxInformation BankTaxInformation { get; set; }
        public List<Attachment> AttachmentsToBeDelete { get; set; }
    }
}

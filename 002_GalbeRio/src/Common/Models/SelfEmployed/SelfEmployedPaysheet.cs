/*
 * Self-employed paysheet holding company and employee contact and bank details, the period, issue
 * date, total payable and per-entry detail rows. The company name and the employee names start as
 * empty strings, and Details starts as an empty list. A fresh instance can therefore build its
 * name text and enumerate details without null checks.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models.SelfEmployed
{
    public class SelfEmployedPaySheet
    {
        public int EmployeeId { get; set; }
        public int? PaysheetId { get; set; }
        public DateTime? PeriodStart { get; set; }
        public DateTime? PeriodEnd { get; set; }
        public string CompanyName { get; set; } = string.Empty;
        public string CompanyAddress { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyPostCode { get; set; }
        public string CompanyEmail { get; set; }
        public string EmployeeFirstName { get; set; } = string.Empty;
        public string EmployeeLastName { get; set; } = string.Empty;
        public string EmployeeAddress { get; set; }
        public string EmployeeCity { get; set; }
        public string EmployeeCountryCode { get; set; }
        public string EmployeePostCode { get; set; }
        public string EmployeeMobile { get; set; }
        public string EmployeeEmail { get; set; }
        /// <summary>
        /// Always joined with one space, so a set first name with an empty last name leaves a
        /// trailing space.
        /// </summary>
        public string FullName => EmployeeFirstName + " " + EmployeeLastName;
        public string EmployeeUTRNumber { get; set; }
        public string EmployeeBankAccountName { get; set; }
        public string EmployeeBankAccountNumber { get; set; }
        public string EmployeeBsbNumber { get; set; }
        public string CompanyCurrencySign { get; set; }
        /// <summary>
        /// Null parts such as a missing address join as empty text, which leaves extra spaces or a
        /// bare ", " but does not throw; InvoiceTo below behaves the same way.
        /// </summary>
        public string InvoiceFrom => CompanyName + " " + CompanyAddress + " " + CompanyCity +", "+ CompanyPostCode;
        public string InvoiceTo => FullName + " " + EmployeeAddress + " " + EmployeeMobile + ", " + EmployeeEmail; 
        /// <summary>
        /// Set directly; nothing here sums it from Details.
        /// </summary>
        public decimal TotalPayable { get; set; }
        public DateTime IssueDate { get; set; }
        public List<SelfEmployedPaysheetDetail> Details { get; set; } = new List<SelfEmployedPaysheetDetail>();
    }
}

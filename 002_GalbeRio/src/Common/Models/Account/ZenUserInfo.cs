/*
 * Profile of a person: names and known-as names, contact details, company and employee ids, a
 * numeric role type, and boolean flags for payroll, charges, invoice sheets, time sheets, customer
 * portal, staff clock-in and default password change.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models.Account
{
    public class ZenUserInfo
    {
        public int PersonId { get; set; }
        
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ImageBaseName { get; set; }

        public string Gender { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public string CompanyName { get; set; }

        public int EmployeeID { get; set; }

        public int RoleType { get; set; }

        public bool CanViewPayroll { get; set; }

        public bool IsPayrollManager { get; set; }

        public bool CanViewCharges { get; set; }

        public bool CanViewInvoiceSheets { get; set; }

        public bool CanViewTimeSheets { get; set; }

        public bool canViewCustomerPortal { get; set; }

        public bool CanClockInStaff { get; set; }

        public bool hasChangeDefaultPassword { get; set; }
		
		public int CompanyID { get; set; }

		public string KnownAsFirstName { get; set; }

        public string KnownAsLastName { get; set; }

        /// <summary>
        /// One entry for each account the person holds; null until assigned.
        /// </summary>
        public List<ZenUserAccount> UserAccounts { get; set; }

    }
}

/*
 * Describes an employee with person, subcontractor, employment, address, banking and pay details,
 * and builds the names shown for them. A subclass adds read and confirmation flags for broadcast
 * messages.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class EmployeeModel : BaseSelectionModel
    {
        public int EmployeeID { get; set; }
        public int CompanyID { get; set; }
        public int PersonID { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string KnownAsFirstName { get; set; }
        public string KnownAsLastName { get; set; }
        public string FullNameKnownAs { get; set; }
        public string FullNameKnownAsWithSubcon { get; set; }
        public string KnownAsFullName { get; set; }
        public string Email { get; set; }
        public string MobileNumer { get; set; }
        public string Gender { get; set; }
        public string MiddleName { get; set; }
        public bool EmailConfirmed { get; set; }
        public int? ProfileID { get; set; }
        public string DefaultImageBaseName { get; set; }
        public bool CanViewSchedule { get; set; }
        public string Pin { get; set; }
        public bool IsSubcontract { get; set; }
        public string SubcontractName { get; set; }
        public int? SubcontractorId { get; set; }
        public string SubcontractorAbbreviation { get; set; }
        public Subcontractor Subcontractor { get; set; }
        public int? CustomerAccountID { get; set; }
        public int? CustomerID { get; set; }
        public string HRNotes { get; set; }
        public EmploymentStatus? EmploymentStatus { get; set; }
        public Address Address { get; set; }
        public BankTaxInformation BankTaxInformation { get; set; }
        public PayCalendar PayCalendar { get; set; }
        public string RoleType { get; set; }
        public DateTime? SelfEmployedStartDate { get; set; }

        public string FullName
        {
            // Null first or last names become empty text, so a missing LastName gives "Ann " with
            // a trailing space.
            get { return string.Format("{0} {1}", FirstName, LastName); }
        }

        public string DisplayText
        {
            get
            {
                // The subcontract check comes first, so an employee who is both subcontracted and
                // self-employed shows the abbreviation and not "(SE)", for example "Ann Lee
                // (ABC)".
                if (IsSubcontract)
                {
                    return FullName + " (" + SubcontractorAbbreviation + ")";
                }

                // The self-employed tag is added only when the stored server setting equals
                // ServerEnum.Uk. On any other server these staff get the plain full name.
                if (this.EmploymentStatus.HasValue
                    && this.EmploymentStatus.Value == GalbeRio.Common.Models.EmploymentStatus.SelfEmployed
                    && GalbeRio.Helpers.UserDefaultsManager.Server == GalbeRio.Client.ServerEnum.Uk)
                {
                    return FullName + " (SE)";
                }

                return FullName;
            }
        }

        public override string SelectionListDisplayText {
            get {
                // This list text takes the abbreviation from the Subcontractor object, not from
                // IsSubcontract or SubcontractorAbbreviation, so it can differ from DisplayText.
                string subcon = Subcontractor == null ? string.Empty : string.Format("({0})", Subcontractor.SubcontractorAbbreviation);
                // With no Subcontractor the format still adds a space, giving "Ann Lee ". With one
                // it gives "Ann Lee (ABC)".
                return string.Format("{0} {1}", FullName, subcon);
            }
        }

    }

    /// <summary>
    /// Adds per-recipient flags: whether a broadcast message was seen, whether it was confirmed,
    /// and whether confirmation was required.
    /// </summary>
    public class BroadcastMessageOutboxEmployeeModel : EmployeeModel
    {
        public bool Seen { get; set; }
        public bool Confirmed { get; set; }
        public bool RequiredConfirmation { get; set; }
    }
}

namespace GalbeRio.Common.Models.SelfEmployed
{
    /// <summary>
    /// Asks for one generated invoice of an employee.
    /// </summary>
    public class GetSelfEmployedInvoiceByInvoiceIdRequest
    {
        public int EmployeeId { get; set; }
        public int CompanyId { get; set; }
        public int InvoiceId { get; set; }
    }
}

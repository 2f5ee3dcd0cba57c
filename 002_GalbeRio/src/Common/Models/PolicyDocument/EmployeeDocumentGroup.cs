/*
 * A list of EmployeePolicyDocument items that also carries a header name.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models.PolicyDocument
{
    public class EmployeeDocumentGroup : List<EmployeePolicyDocument>
    {
        public string HeaderName { get; set; }

        /// <summary>
        /// base(source) copies the items, so later changes to source don't show here; a null source
        /// throws ArgumentNullException.
        /// </summary>
        public EmployeeDocumentGroup(string headerName, List<EmployeePolicyDocument> source) : base(source)
        {
            HeaderName = headerName;
        }
    }
}

/*
 * Sorts an employee's documents into company, site and customer lists, each null until assigned.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models.PolicyDocument
{
    public class PolicyDocuments
    {
        public List<EmployeePolicyDocument> CompanyDocuments { get; set; }

        public List<EmployeePolicyDocument> SiteDocuments { get; set; }

        public List<EmployeePolicyDocument> CustomerDocuments { get; set; }
    }
}

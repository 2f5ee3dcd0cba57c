/*
 * Pairs an employee with the list of countries offered as choices.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class HumanResourceRequestViewModel
    {
        public EmployeeModel Employee { get; set; }
        public List<Country> CountryOptions { get; set; }
    }
}

/*
 * Record of one typed configuration value for a company, with its own ID.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class CompanyConfigMultiValue
    {
        public int Id { get; set; }
        public int CompanyId { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }
}

/*
 * Records whether one company configuration value, linked by CompanyConfigMultiValuesID, is
 * enabled, together with its value.
 */
namespace GalbeRio.Common.Models
{
    public class PositionCustomIDConfiguration
    {
        public int ID { get; set; }
        public int CompanyConfigMultiValuesID { get; set; }
        public bool IsEnabled { get; set; }
        public string Value { get; set; }
    }
}

/*
 * Holds one position's answer to a company configuration value, linked through
 * CompanyConfigMultiValuesId.
 */
namespace GalbeRio.Common.Models
{
    public class CustomIDAnswer
    {
        public int Id { get; set; }
        public int CompanyConfigMultiValuesId { get; set; }
        public string Value { get; set; }
        public string Answer { get; set; }
        public int PositionID { get; set; }
    }
}

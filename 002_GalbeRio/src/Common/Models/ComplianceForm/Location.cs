/*
 * Holds a location's id and name for compliance forms.
 */
namespace GalbeRio.Common.Models.ComplianceForm
{
    public class Location
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

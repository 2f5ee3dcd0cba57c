/*
 * Minimal employee reference holding just an ID and a name.
 */
using Newtonsoft.Json;
using GalbeRio.Helpers;

namespace GalbeRio.Common.Models
{
    public class EmployeeDto
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}

/*
 * Deserializes location JSON in which the employees or positions sit inside a wrapping object.
 * Each list is unwrapped through a private struct whose single property matches the JSON member.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Adapters
{
    public static class LocationAdapter
    {
        public static List<UserModel> MapToLocationEmployees(string data)
        {
            LocationEmployees list = JsonConvert.DeserializeObject<LocationEmployees>(data);

            // A body without an Employees member returns null rather than an empty list.
            return list.Employees;
        }

        public static List<PositionModel> MapToLocationPositions(string data)
        {
            LocationEmployeePositions list = JsonConvert.DeserializeObject<LocationEmployeePositions>(data);
            // Sorts the positions by Name with the default string comparer into a new list. A
            // missing Positions member makes OrderBy throw.
            return list.Positions.OrderBy(p => p.Name).ToList();
        }

        private struct LocationEmployees
        {
            public List<UserModel> Employees { get; set; }
        }

        private struct LocationEmployeePositions
        {
            public List<PositionModel> Positions { get; set; }
        }
    }
}

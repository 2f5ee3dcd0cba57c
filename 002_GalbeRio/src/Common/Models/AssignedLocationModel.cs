/*
 * Holds one location a user can be assigned to, with its hours, positions and map coordinates, and
 * gives the location's Name as its text in selection lists.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class AssignedLocationModel : BaseSelectionModel
    {
        public int Id { get; set; }
        public int LocationId { get; set; }
        public string Name { get; set; }
        public int WeekStartDay { get; set; }
        public bool IsCurrentUserAssigned { get; set; }
        public DateTime OpenTime { get; set; }
        public DateTime CloseTime { get; set; }
        public List<PositionModel> Positions { get; set; }

        /// <summary>
        /// DisplayText and SelectionListDisplayText both return Name, so the two always show the
        /// same text.
        /// </summary>
        public string DisplayText { get { return this.Name; } }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public int? CustomerID { get; set; }

        public override string SelectionListDisplayText
        {
            get
            {
                return this.Name;
            }
        }
    }
}

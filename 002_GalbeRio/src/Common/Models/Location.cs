/*
 * Location record carrying both an Id/Name pair and a LocationId/LocationName pair, plus schedule
 * notes; selection lists show LocationName, not Name.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class Location : BaseSelectionModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<ScheduleNoteModel> ScheduleNotes { get; set; }
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        public int CompanyId { get; set; }
        public override string SelectionListDisplayText => LocationName;
    }
}

using System;

namespace GalbeRio.Common.Models.PatrolSites
{
    /// <summary>
    /// The incident details recorded when a patrol starts as a call-out.
    /// </summary>
    public class IncidentCallout
    {
        public IncidentCallout()
        {
        }

        /// <summary>
        /// Copy constructor; a null source gives an empty callout.
        /// </summary>
        public IncidentCallout(IncidentCallout incidentCallout)
        {
            if (incidentCallout == null)
            {
                return;
            }
            IncidentCalloutId = incidentCallout.IncidentCalloutId;
            WorkOrderNumber = incidentCallout.WorkOrderNumber;
            Note = incidentCallout.Note;
            IncidentAdvisedDateTime = incidentCallout.IncidentAdvisedDateTime;
            DocketNumber = incidentCallout.DocketNumber;
        }

        public int? IncidentCalloutId { get; set; }
        public string WorkOrderNumber { get; set; }
        public string Note { get; set; }
        public DateTime IncidentAdvisedDateTime { get; set; }
        public int? DocketNumber { get; set; }

        /// <summary>
        /// The date picker's side of IncidentAdvisedDateTime: a picked date keeps the advised time.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public DateTime AdvisedDate
        {
            get { return IncidentAdvisedDateTime.Date; }
            set { IncidentAdvisedDateTime = value.Date + AdvisedTime; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public TimeSpan AdvisedTime
        {
            get { return IncidentAdvisedDateTime.TimeOfDay; }
            set { IncidentAdvisedDateTime = IncidentAdvisedDateTime.Date + value; }
        }
    }
}

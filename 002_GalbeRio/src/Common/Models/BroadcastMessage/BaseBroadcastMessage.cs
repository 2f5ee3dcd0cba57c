/*
 * Holds the fields that inbox and outbox broadcast messages share, and builds the sender's display
 * name from first name, last name and an optional bracketed subcontractor abbreviation.
 */
using System;

namespace GalbeRio.Common.Models.BroadcastMessage
{
    public class BaseBroadcastMessage
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string SenderFirstName { get; set; }
        public string SenderLastName { get; set; }
        public string SenderFullName {
            get
            {
                // With no subcontractor the name keeps a trailing space: first "A" and last "B"
                // give "A B ". With abbreviation "XY" they give "A B (XY)".
                var subcontractor = SenderSubcontractor == null ? string.Empty : "(" + SenderSubcontractor.SubcontractorAbbreviation + ")";
                return SenderFirstName + " " + SenderLastName + " " + subcontractor;
            }
        }
        public Subcontractor SenderSubcontractor { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsDeleted { get; set; }
        public bool RequireConfirmation { get; set; }
    }
}

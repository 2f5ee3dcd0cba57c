/*
 * One contact for a patrol site, with name parts, email, mobile, notes, contact type and whether
 * it appears on mobile.
 */
using System;
using Newtonsoft.Json;

namespace GalbeRio.Client.Models.PatrolSites
{
    public class PatrolSiteContact
    {
        public int Id { get; set; }
        public int PatrolSiteId { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// The type arrives in JSON as PatrolSiteContactTypeId and is read into the enum.
        /// </summary>
        [JsonProperty(PropertyName = "PatrolSiteContactTypeId")]
        public PatrolSiteContactType PatrolSiteContactType { get; set; }
        public bool VisibleOnMobile { get; set; }
        public int CreatedById { get; set; }
        public int ModifiedById { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public DateTime ModifiedDateTime { get; set; }

        /// <summary>
        /// The parts are joined with one space and a null part becomes empty, so a FirstName of
        /// "Ana" with no LastName gives "Ana ".
        /// </summary>
        public string FullName { get { return FirstName + " " + LastName; } }
    }
}

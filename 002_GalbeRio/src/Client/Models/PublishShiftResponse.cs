/*
 * Lists the ids of the shifts that the server published successfully.
 */
using System.Collections.Generic;

namespace GalbeRio.Client.Models
{
    public class PublishShiftResponse
    {
        public List<int> SuccessfullyPublishedShiftIds { get; set; }
    }
}

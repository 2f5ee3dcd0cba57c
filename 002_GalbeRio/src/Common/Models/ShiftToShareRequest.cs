/*
 * Base request fields for sharing shifts: published week, publish type and a multi-location flag.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class ShiftToShareRequest
    {
        public DateTime PublishedWeek { get; set; }
        public int PublishType { get; set; }
        public bool MultiLocation { get; set; }
    }
}

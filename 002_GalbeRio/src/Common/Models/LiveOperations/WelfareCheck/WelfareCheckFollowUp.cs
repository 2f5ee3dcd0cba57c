/*
 * A follow-up sent after a welfare check. Its HasResponse feeds the live status and the
 * group-response checks.
 */
using System;
namespace GalbeRio.Common.Models.LiveOperations.WelfareCheck
{
    public class WelfareCheckFollowUp
    {
        public int WelfareCheckId { get; set; }
        public DateTime DateSent { get; set; }
        public bool HasResponse { get; set; }
        public string Type { get; set; }
        public int ParentWelfareCheckId { get; set; }
    }
}

/*
 * Kinds of entry in a digital occurrence log, numbered 1 to 11, so the default value 0 matches no
 * member.
 */
namespace GalbeRio.Common.Models.DigitalOccurence
{
    public enum DigitalOccurrenceLogTypesEnum
    {
        CHECKPOINT = 1,
        CLOCKIN = 2,
        CLOCKOUT = 3,
        LOGENTRY = 4,
        PATROLSITEEND = 5,
        PATROLSITESTART = 6,
        REPORT = 7,
        WELFARECHECKCOMPLETED = 8,
        WELFARECHECKMISSED = 9,
        CHECKPOINTNFC = 10,
        CHECKPOINTQR = 11
    }
}

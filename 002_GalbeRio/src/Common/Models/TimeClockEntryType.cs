/*
 * Values are explicit: Work is one, Break is two, and zero names no member.
 */
namespace GalbeRio.Common.Models
{
	public enum TimeClockEntryType
	{
        Break = 2,
        Work = 1
	}
}

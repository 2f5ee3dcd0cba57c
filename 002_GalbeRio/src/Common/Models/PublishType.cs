/*
 * Starts at one, so PublishBySites is two and zero names no member.
 */
namespace GalbeRio.Common.Models
{
    public enum PublishType
    {
        PublishByEmployees = 1,
        PublishBySites
    }
}

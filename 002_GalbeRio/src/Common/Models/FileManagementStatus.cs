/*
 * Has a single member, DoneSaving, which is also the default zero value.
 */
namespace GalbeRio.Common.Models
{
    public enum FileManagementStatus
    {
        DoneSaving
    }
}

/*
 * Pins StartTime to 0 and EndTime to 1 explicitly.
 */
namespace GalbeRio.ValueConverter.LiveOperations
{
    public enum TimeLabelTypeEnum
    {
        StartTime = 0,
        EndTime = 1
    }
}

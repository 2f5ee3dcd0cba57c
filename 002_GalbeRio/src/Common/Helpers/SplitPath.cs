/*
 * Declares an empty public class with no members or behaviour.
 */
namespace GalbeRio.Common.Helpers
{
    public class SplitPath
    {
    }
}

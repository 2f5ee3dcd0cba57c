/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace GalbeRio.Client
{
    internal class ConfigurationHelper
    {
    }
}

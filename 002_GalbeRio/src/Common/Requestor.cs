/*
 * Kinds of caller, with Unknown as the default zero value.
 */
namespace GalbeRio.Common
{
    public enum Requestor
    {
        Unknown,
        Web,
        Mobile
    }
}

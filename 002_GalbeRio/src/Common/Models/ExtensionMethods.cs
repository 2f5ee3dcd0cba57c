/*
 * Declares an empty, non-static class in the models namespace with no members.
 */
using GalbeRio.Client;
using GalbeRio.Common;

namespace GalbeRio.Common.Models
{
    public class ExtensionMethods
    {
    }
}

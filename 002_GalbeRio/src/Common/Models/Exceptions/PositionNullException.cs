using System;

namespace GalbeRio.Common.Models.Exceptions
{
    /// <summary>
    /// Thrown with a message when a distance is asked for and one of the two positions is null.
    /// </summary>
    public class PositionNullException : Exception
    {
        public PositionNullException(string message) : base(message)
        {
        }
    }
}

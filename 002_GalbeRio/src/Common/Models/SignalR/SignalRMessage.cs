/*
 * Carries an untyped array of message arguments.
 */
namespace GalbeRio.Common.Models.SignalR
{
    public class SignalRMessage
    {
        public object[] Arguments { get; set; }
    }
}

/*
 * Declares two alert methods that each take only a message string.
 */
namespace GalbeRio.Interfaces
{
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}

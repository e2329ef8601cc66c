/*
 * Declares long and short alerts, each taking only a message string.
 */
namespace DorvoTix.Services
{
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}

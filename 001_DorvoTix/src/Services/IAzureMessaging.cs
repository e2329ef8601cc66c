/*
 * Declares one method that takes a token string and an array of tag strings.
 */
namespace DorvoTix.Services
{
    public interface IAzureMessaging
    {
            void SendRegistrationToServer(string fcmToken, string[] tagExp);
    }
}

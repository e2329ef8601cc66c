/*
 * Implements the shared IMessage interface on Android by showing each message as a long or short
 * toast on the application context, registered for Xamarin.Forms DependencyService to resolve.
 */
using Android.App;
using Android.Widget;
using DorvoTix.Droid;
using DorvoTix.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Message_Android))]
namespace DorvoTix.Droid
{
    /// <summary>
    /// Shows the shared code's messages as toasts.
    /// </summary>
    public class Message_Android : IMessage
    {
        public void LongAlert(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Long).Show();
        }

        public void ShortAlert(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Short).Show();
        }
    }
}

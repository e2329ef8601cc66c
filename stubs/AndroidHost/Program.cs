// The start, in place of Android opening the app (no device here): it does the phone's part and no
// more. It opens MainActivity on the phone stand-in (stubs/Android), whose OnCreate starts Xamarin.Forms
// and the app, waits for the main page's first headlines and prints what the page shows. With
// --push "key=value;key=value" it then hands that data message to the app as Firebase would, and prints
// the notification and the new top headline. The app finds its server through JALVANO_API_HOST.
using System;
using System.Linq;
using Android;
using DorvoTix;
using DorvoTix.Droid;
using Firebase.Messaging;
using Xamarin.Forms;

Phone.Launch<MainActivity>();
var headlines = Phone.Get(() => (Headlines)((NavigationPage)Application.Current.MainPage).RootPage);
Phone.WaitUntil(() => headlines.HeadlinesItems.Count > 0 || Phone.RecordsOf("alert").Count > 0, TimeSpan.FromSeconds(30));
Phone.WaitIdle();
PrintPage();

int push = Array.IndexOf(args, "--push");
if (push >= 0 && push + 1 < args.Length)
{
    var data = args[push + 1].Split(';', StringSplitOptions.RemoveEmptyEntries)
        .Select(pair => pair.Split('=', 2))
        .ToDictionary(pair => pair[0].Trim(), pair => pair.Length > 1 ? pair[1] : "");
    int before = Phone.Get(() => headlines.HeadlinesItems.Count);
    Phone.DeliverPush(new RemoteMessage(data));
    Phone.WaitUntil(() => headlines.HeadlinesItems.Count > before, TimeSpan.FromSeconds(10));
    Phone.WaitIdle();
    foreach (var notification in Phone.RecordsOf("notification"))
        Console.WriteLine("Notification: " + notification.Text);
    Console.WriteLine("Top headline: " + Phone.Get(() => headlines.HeadlinesItems.FirstOrDefault()?.HeadnoteText));
}
return Phone.Crashes.Count == 0 ? 0 : 1;

void PrintPage()
{
    Console.WriteLine(Phone.Get(() => headlines.Title));
    foreach (var item in Phone.Get(() => headlines.HeadlinesItems.ToList()))
        Console.WriteLine("- " + item.HeadnoteText);
}

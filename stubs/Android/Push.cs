// Stand-in for push messaging as the Android head calls it: Firebase Cloud Messaging's service base
// class and messages (Xamarin.Firebase.Messaging), and the Azure notification hub through both its
// Android SDK (WindowsAzure.Messaging) and its .NET SDK (Microsoft.Azure.NotificationHubs). Firebase
// delivers pushes and tokens (Phone.DeliverPush, Phone.IssueToken) to the app's service declared for
// the messaging event, on Firebase's worker thread. The hub keeps the registrations it is sent (one
// per device handle and template, replaced on re-registering), refuses tags not in its tag format, and
// records each one; both SDKs reach the same hub.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        internal const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        Phone.SerialWorker worker;

        public virtual void OnMessageReceived(RemoteMessage message) { }

        public virtual void OnNewToken(string token) { }

        internal static void Deliver(Action<FirebaseMessagingService> call, string what)
        {
            var type = ReceiverType() ?? throw new InvalidOperationException("No service of the app declares the " + MessagingEvent + " intent filter.");
            Phone.Record("push", type.Name + ": " + what, what);
            var service = (FirebaseMessagingService)Phone.GetService(type);
            lock (service)
                service.worker ??= new Phone.SerialWorker("Firebase-Messaging-Intent-Handle");
            service.worker.Run(() => call(service));
        }

        // The service the app's manifest declares for the messaging event: a [Service] with that intent filter.
        static Type ReceiverType()
        {
            var self = typeof(FirebaseMessagingService).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == self.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetCustomAttribute<Android.App.ServiceAttribute>() != null
                    && t.GetCustomAttributes<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains(MessagingEvent)));
        }
    }

    public class RemoteMessage
    {
        readonly Notification notification;

        /// <summary>A message as Firebase hands it over: its data, and a notification part when a title or body is given.</summary>
        public RemoteMessage(IDictionary<string, string> data, string notificationTitle = null, string notificationBody = null)
        {
            Data = new Dictionary<string, string>(data);
            if (notificationTitle != null || notificationBody != null)
                notification = new Notification(notificationTitle, notificationBody);
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public override string ToString()
            => (notification == null ? "" : $"notification \"{notification.Title}\" {notification.Body} ") + string.Join(";", Data.Select(p => p.Key + "=" + p.Value));

        public class Notification
        {
            internal Notification(string title, string body) { Title = title; Body = body; }
            public string Title { get; }
            public string Body { get; }
        }
    }
}

namespace Android
{
    /// <summary>The notification hub's store of registrations, shared by both SDK stand-ins.</summary>
    internal static class PushHub
    {
        static readonly Dictionary<string, object> registrations = new Dictionary<string, object>();
        /// <summary>
        /// The hub also refuses tags longer than 120 characters, but this pattern sets no length
        /// limit, so such a tag is accepted here.
        /// </summary>
        static readonly Regex tagFormat = new Regex(@"^[\w\-@#.:]+$");
        static int lastId;

        public static string Register(string hubPath, string pnsHandle, string template, IEnumerable<string> tags, Func<string, object> registration)
        {
            if (string.IsNullOrEmpty(pnsHandle))
                throw new ArgumentException("The device handle (PNS handle) is required.");
            var bad = tags?.FirstOrDefault(t => !tagFormat.IsMatch(t ?? ""));
            if (bad != null)
                throw new ArgumentException("The hub refused the registration: invalid tag '" + bad + "'.");
            string id;
            lock (registrations)
            {
                id = "reg-" + ++lastId;
                var made = registration(id);
                registrations[hubPath + "|" + pnsHandle + "|" + (template ?? "$native")] = made;
                Phone.Record("hub", $"{hubPath}: {(template == null ? "native" : "template \"" + template + "\"")} registration {id} for {pnsHandle}, tags [{string.Join(", ", tags ?? Enumerable.Empty<string>())}]", made);
            }
            return id;
        }

        public static string HubEndpoint(string connectionString)
        {
            var endpoint = connectionString?.Split(';').FirstOrDefault(p => p.StartsWith("Endpoint=", StringComparison.OrdinalIgnoreCase));
            return endpoint?.Substring("Endpoint=".Length) ?? throw new ArgumentException("The connection string has no Endpoint.");
        }
    }
}

namespace WindowsAzure.Messaging
{
    /// <summary>The hub client of the Android SDK; its calls are synchronous network calls, which
    /// Android refuses on the main thread.</summary>
    public class NotificationHub
    {
        readonly string hubPath;

        public NotificationHub(string notificationHubPath, string connectionString, Android.Content.Context context)
        {
            PushHub.HubEndpoint(connectionString);
            hubPath = notificationHubPath;
        }

        public Registration Register(string pnsHandle, params string[] tags)
        {
            CheckThread();
            Registration made = null;
            PushHub.Register(hubPath, pnsHandle, null, tags, id => made = new Registration(id, pnsHandle, tags));
            return made;
        }

        public TemplateRegistration RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags)
        {
            CheckThread();
            TemplateRegistration made = null;
            PushHub.Register(hubPath, pnsHandle, templateName, tags, id => made = new TemplateRegistration(id, pnsHandle, tags, templateName, template));
            return made;
        }

        static void CheckThread()
        {
            // Android raises its own NetworkOnMainThreadException type here, whereas this stub
            // throws an InvalidOperationException that carries only that name as its message, so a
            // catch for the Android type will not match it.
            if (Phone.IsMainThread)
                throw new InvalidOperationException("NetworkOnMainThreadException");
        }
    }

    public class Registration
    {
        internal Registration(string id, string pnsHandle, string[] tags) { RegistrationId = id; PNSHandle = pnsHandle; Tags = tags ?? new string[0]; }
        public string RegistrationId { get; }
        public string PNSHandle { get; }
        public string[] Tags { get; }
    }

    public class TemplateRegistration : Registration
    {
        internal TemplateRegistration(string id, string pnsHandle, string[] tags, string name, string body) : base(id, pnsHandle, tags) { Name = name; BodyTemplate = body; }
        public string Name { get; }
        public string BodyTemplate { get; }
    }
}

namespace Microsoft.Azure.NotificationHubs
{
    public class NotificationHubClient
    {
        readonly string hubPath;

        NotificationHubClient(string hubPath) { this.hubPath = hubPath; }

        public static NotificationHubClient CreateClientFromConnectionString(string connectionString, string notificationHubPath)
        {
            PushHub.HubEndpoint(connectionString);
            return new NotificationHubClient(notificationHubPath);
        }

        public Task<FcmV1RegistrationDescription> CreateFcmV1NativeRegistrationAsync(string fcmV1RegistrationId, IEnumerable<string> tags)
        {
            var list = tags?.ToArray();
            var call = new TaskCompletionSource<FcmV1RegistrationDescription>();
            Phone.InBackground(() =>
            {
                try
                {
                    FcmV1RegistrationDescription made = null;
                    PushHub.Register(hubPath, fcmV1RegistrationId, null, list, id => made = new FcmV1RegistrationDescription(fcmV1RegistrationId) { RegistrationId = id, Tags = new HashSet<string>(list ?? new string[0]) });
                    call.SetResult(made);
                }
                catch (Exception e) { call.SetException(e); }
                return Task.CompletedTask;
            }, "hub");
            return call.Task;
        }
    }

    public abstract class RegistrationDescription
    {
        public string RegistrationId { get; set; }
        public ISet<string> Tags { get; set; }
        public abstract string PnsHandle { get; }
    }

    public class FcmV1RegistrationDescription : RegistrationDescription
    {
        public FcmV1RegistrationDescription(string fcmV1RegistrationId) { FcmV1RegistrationId = fcmV1RegistrationId; }
        public string FcmV1RegistrationId { get; set; }
        public override string PnsHandle => FcmV1RegistrationId;
    }
}

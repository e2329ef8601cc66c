// Stand-in for Android's application framework (Mono.Android's Android.App and Android.Content with
// .PM and .Res, and AndroidX.Core.App's NotificationCompat), only as far as the Android head calls it:
// contexts; activities and services, which the phone creates and starts as Android would; intents and
// pending intents; and the notification manager, which shows (prints) and records each notification
// posted to a channel that exists, and drops the others as Android 8+ does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Res.Resources Resources => Res.Resources.System;

        public virtual PM.PackageManager PackageManager => PM.PackageManager.Instance;

        /// <summary>
        /// Unlike Android, which throws when a context other than an activity starts an activity
        /// without the NewTask flag, this stub starts it whatever the flags.
        /// </summary>
        public virtual void StartActivity(Intent intent) => Phone.Post(() => Phone.StartActivity(intent));

        /// <summary>Starts (or hands the intent to the running) service the intent names.</summary>
        public virtual ComponentName StartService(Intent intent)
        {
            Phone.Record("service", intent.ToString(), intent);
            // Android also accepts an intent that names only a package here; this stub throws
            // unless the intent names a class.
            if (intent.ComponentType == null)
                throw new ArgumentException("Service Intent must be explicit: " + intent);
            Phone.Post(() => Phone.GetService(intent.ComponentType).Start(intent));
            return new ComponentName(intent.ComponentType.Namespace, intent.ComponentType.FullName);
        }

        /// <summary>
        /// Names other than the notification service give null in this stub, while Android returns
        /// the matching system service.
        /// </summary>
        public object GetSystemService(string name) => name switch
        {
            NotificationService => Android.App.NotificationManager.FromContext(this),
            _ => null,
        };
    }

    public class ContextWrapper : Context
    {
    }

    public class ComponentName
    {
        public ComponentName(string packageName, string className) { PackageName = packageName; ClassName = className; }
        public string PackageName { get; }
        public string ClassName { get; }
        public override string ToString() => PackageName + "/" + ClassName;
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";

        Bundle extras;

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(Context packageContext, Type type) { SetClass(packageContext, type); }

        public string Action { get; private set; }

        /// <summary>The class of this app the intent names (an explicit intent), or null.</summary>
        public Type ComponentType { get; private set; }

        public string Package { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public Bundle Extras => extras == null ? null : new Bundle(extras);

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent SetAction(string action) { Action = action; return this; }

        public Intent SetClass(Context packageContext, Type type) { ComponentType = type; return this; }

        public Intent SetPackage(string packageName) { Package = packageName; return this; }

        // As on Android, setting the type clears the data and setting the data clears the type.
        public Intent SetType(string type) { Type = type; Data = null; return this; }

        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        public Intent PutExtra(string name, string value) { Put(name, value); return this; }

        public Intent PutExtra(string name, string[] value) { Put(name, value); return this; }

        public Intent PutExtras(Bundle bundle) { (extras ??= new Bundle()).PutAll(bundle); return this; }

        public string GetStringExtra(string name) => extras?.GetString(name);

        /// <summary>Equal for intent resolution: action, data, type, package and class; extras and flags aside.</summary>
        public bool FilterEquals(Intent other)
            => other != null && Action == other.Action && Data?.ToString() == other.Data?.ToString() && Type == other.Type
                && Package == other.Package && ComponentType == other.ComponentType;

        void Put(string name, object value) => (extras ??= new Bundle()).Put(name, value);

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (Package != null) parts.Add("pkg=" + Package);
            if (ComponentType != null) parts.Add("cmp=" + ComponentType.FullName);
            if (extras != null) parts.Add("extras=" + extras);
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }
}

namespace Android.Content.PM
{
    public class PackageManager
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>The intent that opens an installed app (Phone.InstalledPackages); null when it is not installed.</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
            => Phone.InstalledPackages.Contains(packageName) ? new Intent(Intent.ActionMain).SetPackage(packageName) : null;
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        internal static readonly Resources System = new Resources();
    }
}

namespace Android.App
{
    using Android.Content;

    /// <summary>The app's Application object; Context is the application context of the phone's app.</summary>
    public class Application : ContextWrapper
    {
        static readonly Application current = new Application();

        public static Context Context => current;
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        internal void Create(Intent intent)
        {
            Intent = intent;
            // Saved state is always null here, whereas Android passes the saved bundle when it
            // recreates an activity.
            OnCreate(null);
        }
    }

    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    /// <summary>A service: the phone creates one instance per class, calls OnCreate, then
    /// OnStartCommand on the main thread for each start, and OnDestroy once it stops.</summary>
    public class Service : ContextWrapper
    {
        int lastStartId;

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual void OnDestroy() { }

        public void StopSelf() => Phone.StopService(this);

        /// <summary>Stops the service only if startId is its latest start.</summary>
        public void StopSelf(int startId)
        {
            if (startId == lastStartId)
                StopSelf();
        }

        internal void Created() => OnCreate();

        internal void Start(Intent intent) => OnStartCommand(intent, 0, ++lastStartId);

        internal void Destroyed() => OnDestroy();
    }

    /// <summary>Hands each intent, one at a time, to OnHandleIntent on its worker thread, and stops
    /// itself when no work is left.</summary>
    public abstract class IntentService : Service
    {
        Phone.SerialWorker worker;

        protected abstract void OnHandleIntent(Intent intent);

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            worker ??= new Phone.SerialWorker("IntentService[" + GetType().Name + "]");
            worker.Run(() =>
            {
                try { OnHandleIntent(intent); }
                finally { Phone.Post(() => StopSelf(startId)); }
            });
            return StartCommandResult.NotSticky;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x04000000,
        OneShot = 0x40000000,
    }

    /// <summary>An intent the system starts later for the app, e.g. when its notification is tapped (Send).
    /// As on Android, asking again for the same request code and an equal intent (extras aside) gives
    /// the pending intent made first, with its extras; a one-shot one is cancelled when sent, and a cancelled
    /// one starts nothing.</summary>
    public class PendingIntent
    {
        static readonly List<PendingIntent> pending = new List<PendingIntent>();
        readonly int requestCode;

        PendingIntent(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { Context = context; this.requestCode = requestCode; Intent = intent; Flags = flags; }

        public Context Context { get; }
        public Intent Intent { get; }
        public PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (pending)
            {
                // Matching ignores flags in this stub, while Android keeps pending intents with
                // different flags apart; Android 12 also throws for an app targeting it that
                // passes neither Immutable nor Mutable, which this stub never checks.
                var made = pending.FirstOrDefault(p => p.requestCode == requestCode && p.Intent.FilterEquals(intent));
                if (made == null)
                    pending.Add(made = new PendingIntent(context, requestCode, intent, flags));
                return made;
            }
        }

        public void Send()
        {
            lock (pending)
            {
                // Sending a cancelled pending intent returns quietly here, while Android throws
                // PendingIntent.CanceledException.
                if (!pending.Contains(this))
                    return;
                if (Flags.HasFlag(PendingIntentFlags.OneShot))
                    pending.Remove(this);
            }
            Context.StartActivity(Intent);
        }

        public override string ToString() => "PendingIntent { " + Intent + " }";
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class Notification
    {
        public string ChannelId { get; internal set; }
        public int SmallIcon { get; internal set; }
        public Android.Graphics.Bitmap LargeIcon { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public bool ShowWhen { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }

        public override string ToString()
            => $"\"{Title}\" {Text} (channel {ChannelId}, small icon {SmallIcon}, large icon {LargeIcon?.ResourceId}, tap: {ContentIntent?.Intent?.ToString() ?? "nothing"})";
    }

    public class NotificationManager
    {
        static readonly NotificationManager instance = new NotificationManager();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        public static NotificationManager FromContext(Context context) => instance;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // Android updates only an existing channel's name and description, and its importance
            // only downward, while this stub replaces the whole channel.
            lock (channels)
                channels[channel.Id] = channel;
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (channels)
                return channels.TryGetValue(channelId, out var channel) ? channel : null;
        }

        public void Notify(int id, Notification notification)
        {
            // The id is ignored here: Android replaces a shown notification with the same id,
            // whereas this stub records each post; nor does it reject a notification without a
            // small icon, which Android refuses.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.O && GetNotificationChannel(notification.ChannelId) == null)
            {
                Android.Util.Log.Error("NotificationService", "No Channel found for channelId=" + notification.ChannelId + ", notification dropped: " + notification);
                return;
            }
            Phone.Record("notification", notification.ToString(), notification);
        }
    }
}

namespace AndroidX.Core.App
{
    using Android.App;
    using Android.Content;

    public class NotificationCompat
    {
        public abstract class Style
        {
            internal abstract void Apply(Notification notification);
        }

        public class BigTextStyle : Style
        {
            string bigText;

            public BigTextStyle BigText(string text) { bigText = text; return this; }

            /// <summary>
            /// Unlike Android, where big text only fills the expanded view, this stub overwrites
            /// the notification's text with it, null if BigText was never called.
            /// </summary>
            internal override void Apply(Notification notification) => notification.Text = bigText;
        }

        public class Builder
        {
            readonly Notification notification = new Notification();
            Style style;

            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }

            public Builder SetChannelId(string channelId) { notification.ChannelId = channelId; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) { notification.LargeIcon = icon; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetShowWhen(bool show) { notification.ShowWhen = show; return this; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetStyle(Style style) { this.style = style; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }

            public Notification Build()
            {
                style?.Apply(notification);
                return new Notification
                {
                    ChannelId = notification.ChannelId, SmallIcon = notification.SmallIcon, LargeIcon = notification.LargeIcon,
                    Title = notification.Title, Text = notification.Text, AutoCancel = notification.AutoCancel,
                    ShowWhen = notification.ShowWhen, ContentIntent = notification.ContentIntent,
                };
            }
        }
    }
}

// Stand-in for the Android phone itself, so the app runs headless: its main (UI) thread, whose looper
// runs posted work one item at a time in order; its timers; what its screen shows (printed, and
// recorded for tests); the user's answers to dialogs; the apps installed beside this one; and crashes
// (an exception escaping a handler is printed as the phone's crash report and recorded). Tests and the
// start drive the phone through this class.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android
{
    /// <summary>One thing the phone showed or did: Kind is "activity", "service", "notification", "toast",
    /// "alert", "actionsheet", "prompt", "web", "wakelock", "hub", "push", "log" or "crash"; Item is the
    /// object shown (Notification, Intent, AlertArguments, Registration, Exception…).</summary>
    public sealed class PhoneRecord
    {
        internal PhoneRecord(string kind, string text, object item) { Kind = kind; Text = text; Item = item; }
        public string Kind { get; }
        public string Text { get; }
        public object Item { get; }
        public override string ToString() => Kind + ": " + Text;
    }

    public static class Phone
    {
        static readonly MainLooper looper = new MainLooper();
        static readonly List<PhoneRecord> records = new List<PhoneRecord>();
        static readonly ConcurrentQueue<object> answers = new ConcurrentQueue<object>();
        static readonly HashSet<PhoneTimer> timers = new HashSet<PhoneTimer>();
        static int backgroundWork;

        /// <summary>Longest a Run or WaitIdle waits before it gives up with a TimeoutException.</summary>
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>How many times faster than real time the phone's timers run (1 on a phone).</summary>
        public static double ClockSpeed { get; set; } = 1;

        /// <summary>Package names of the other apps installed on the phone (PackageManager answers from it).</summary>
        public static ISet<string> InstalledPackages { get; } = new HashSet<string>();

        public static bool IsMainThread => Thread.CurrentThread == looper.Thread;

        /// <summary>The page on screen: the top modal page, or the current page of the main page.</summary>
        public static Xamarin.Forms.Page CurrentPage => Xamarin.Forms.Platform.Android.Screen.CurrentPage;

        /// <summary>Queues work on the main thread, as a Handler.Post does.</summary>
        public static void Post(Action action) => looper.Post(_ => action(), null);

        /// <summary>Runs an action on the main thread and waits for it; its exception is rethrown here.</summary>
        public static void Run(Action action) => Run(() => { action(); return Task.CompletedTask; });

        public static T Get<T>(Func<T> func) => Run(() => Task.FromResult(func()));

        /// <summary>Runs async work on the main thread (its continuations stay there) and waits for its task.</summary>
        public static void Run(Func<Task> action) => Run(async () => { await action(); return true; });

        public static T Run<T>(Func<Task<T>> action)
        {
            if (IsMainThread)
                throw new InvalidOperationException("Phone.Run would block the main thread it waits for.");
            var started = new TaskCompletionSource<Task<T>>();
            Post(() =>
            {
                try { started.SetResult(action()); }
                catch (Exception e) { started.SetException(e); }
            });
            var task = started.Task.Unwrap();
            if (!task.Wait(Timeout))
                throw new TimeoutException("The main thread did not finish the work in " + Timeout + ".");
            return task.GetAwaiter().GetResult();
        }

        /// <summary>Waits until the main thread has nothing queued or running, no async handler of the app
        /// is awaiting anything, and the phone's own background work (web pages, services, pushes, hub
        /// calls) is done. Timers due within timersDueWithin count as pending work too.</summary>
        public static void WaitIdle(TimeSpan timersDueWithin = default)
        {
            if (IsMainThread)
                throw new InvalidOperationException("WaitIdle would block the main thread it waits for.");
            var until = DateTime.UtcNow + Timeout;
            int quiet = 0;
            while (quiet < 3)
            {
                if (DateTime.UtcNow > until)
                    throw new TimeoutException($"The phone did not become idle in {Timeout} (main thread or an async handler busy: {!looper.Idle}, background work: {backgroundWork}).");
                quiet = IsIdle(timersDueWithin) ? quiet + 1 : 0;
                Thread.Sleep(5);
            }
        }

        /// <summary>Waits until a condition, checked on the main thread, holds; false on timeout.</summary>
        public static bool WaitUntil(Func<bool> condition, TimeSpan? timeout = null)
        {
            var until = DateTime.UtcNow + (timeout ?? Timeout);
            while (DateTime.UtcNow < until)
            {
                if (Get(condition))
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        static bool IsIdle(TimeSpan timersDueWithin)
        {
            if (!looper.Idle || Volatile.Read(ref backgroundWork) > 0)
                return false;
            var horizon = DateTime.UtcNow + timersDueWithin;
            lock (timers)
                return !timers.Any(t => t.Due <= horizon);
        }

        /// <summary>The user's answer to the next dialog: true taps the accept button of an alert.</summary>
        public static void Answer(bool accept) => answers.Enqueue(accept);

        /// <summary>The user's answer to the next dialog: the button tapped on an alert or action sheet, or
        /// the text typed into a prompt and confirmed; null dismisses it. With no answer queued, a dialog
        /// is dismissed (cancel).</summary>
        public static void Answer(string choice) => answers.Enqueue(choice);

        internal static bool TryTakeAnswer(out object answer) => answers.TryDequeue(out answer);

        public static IReadOnlyList<PhoneRecord> Records
        {
            get { lock (records) return records.ToArray(); }
        }

        public static IReadOnlyList<PhoneRecord> RecordsOf(string kind) => Records.Where(r => r.Kind == kind).ToArray();

        public static IReadOnlyList<Exception> Crashes => RecordsOf("crash").Select(r => (Exception)r.Item).ToArray();

        /// <summary>Forgets the records and any unused answers.</summary>
        public static void Clear()
        {
            lock (records) records.Clear();
            while (answers.TryDequeue(out _)) { }
        }

        internal static void Record(string kind, string text, object item)
        {
            lock (records) records.Add(new PhoneRecord(kind, text, item));
            Console.WriteLine("[phone] " + kind + ": " + text);
        }

        internal static void Crash(Exception e, string thread)
        {
            Console.WriteLine("[phone] FATAL EXCEPTION: " + thread + Environment.NewLine + e);
            lock (records) records.Add(new PhoneRecord("crash", e.GetType().Name + ": " + e.Message, e));
        }

        /// <summary>Opens the app as the launcher does: creates the activity and calls its OnCreate on
        /// the main thread, then returns it.</summary>
        public static TActivity Launch<TActivity>() where TActivity : Activity
            => (TActivity)Get(() => StartActivity(new Intent(Application.Context, typeof(TActivity)).AddFlags(ActivityFlags.NewTask)));

        /// <summary>The user leaves the app (home button) and comes back to it.</summary>
        public static void Sleep() => Run(() => Xamarin.Forms.Application.Current?.SendSleep());

        public static void Resume() => Run(() => Xamarin.Forms.Application.Current?.SendResume());

        /// <summary>Delivers a push as Firebase does: to the app's service that declares the messaging
        /// event, on Firebase's worker thread.</summary>
        public static void DeliverPush(Firebase.Messaging.RemoteMessage message)
            => Firebase.Messaging.FirebaseMessagingService.Deliver(s => s.OnMessageReceived(message), "message " + message);

        /// <summary>Firebase issues (or rotates) the device's token.</summary>
        public static void IssueToken(string token)
            => Firebase.Messaging.FirebaseMessagingService.Deliver(s => s.OnNewToken(token), "new token " + token);

        // Starts an activity: one of this app's classes is created and its OnCreate called; an intent
        // for another app (store, viewer, launch intent) is shown as that app opening.
        internal static Activity StartActivity(Intent intent)
        {
            Record("activity", intent.ToString(), intent);
            if (intent.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
                return null;
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType, true);
            activity.Create(intent);
            return activity;
        }

        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();

        internal static Service GetService(Type type)
        {
            if (!IsMainThread)
                return Get(() => GetService(type));
            lock (services)
            {
                if (services.TryGetValue(type, out var running))
                    return running;
                var service = (Service)Activator.CreateInstance(type, true);
                services[type] = service;
                service.Created();
                return service;
            }
        }

        internal static void StopService(Service service)
        {
            lock (services)
                if (!services.Remove(service.GetType()))
                    return;
            service.Destroyed();
        }

        internal static void BeginWork() => Interlocked.Increment(ref backgroundWork);

        internal static void EndWork() => Interlocked.Decrement(ref backgroundWork);

        /// <summary>Work on a thread of the phone's own that is not the main thread (a service worker,
        /// a network call); counted until done, and an exception escaping it crashes the app.</summary>
        internal static void InBackground(Func<Task> work, string thread)
        {
            BeginWork();
            Task.Run(async () =>
            {
                try { await work(); }
                catch (Exception e) { Crash(e, thread); }
                finally { EndWork(); }
            });
        }

        internal static void StartTimer(TimeSpan interval, Func<bool> callback) => new PhoneTimer(interval, callback).Schedule();

        sealed class PhoneTimer
        {
            readonly TimeSpan interval;
            readonly Func<bool> callback;
            Timer timer;

            public PhoneTimer(TimeSpan interval, Func<bool> callback) { this.interval = interval; this.callback = callback; }

            public DateTime Due { get; private set; }

            public void Schedule()
            {
                var wait = TimeSpan.FromTicks((long)(interval.Ticks / ClockSpeed));
                lock (timers)
                {
                    Due = DateTime.UtcNow + wait;
                    timers.Add(this);
                }
                timer = new Timer(_ => Post(Tick), null, wait, System.Threading.Timeout.InfiniteTimeSpan);
            }

            void Tick()
            {
                timer.Dispose();
                lock (timers) timers.Remove(this);
                if (callback())
                    Schedule();
            }
        }

        /// <summary>A queue of work run one item after another off the main thread (an IntentService's
        /// or Firebase's worker thread).</summary>
        internal sealed class SerialWorker
        {
            readonly string name;
            Task tail = Task.CompletedTask;

            public SerialWorker(string name) { this.name = name; }

            public void Run(Action work)
            {
                BeginWork();
                lock (this)
                    tail = tail.ContinueWith(_ =>
                    {
                        try { work(); }
                        catch (Exception e) { Crash(e, name); }
                        finally { EndWork(); }
                    }, TaskScheduler.Default);
            }
        }

        // The main thread: runs posted callbacks in order, counts the app's async void handlers that
        // are still awaiting (their continuations come back here), and reports what escapes a callback.
        sealed class MainLooper : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            int pending;
            int operations;

            public MainLooper()
            {
                Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                Thread.Start();
            }

            public Thread Thread { get; }

            public bool Idle => Volatile.Read(ref pending) == 0 && Volatile.Read(ref operations) == 0;

            void Loop()
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                {
                    try { callback(state); }
                    catch (Exception e) { Crash(e, "main"); }
                    finally { Interlocked.Decrement(ref pending); }
                }
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                Interlocked.Increment(ref pending);
                queue.Add((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == Thread)
                {
                    d(state);
                    return;
                }
                Exception error = null;
                using (var done = new ManualResetEventSlim())
                {
                    Post(_ =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    }, null);
                    done.Wait();
                }
                if (error != null)
                    ExceptionDispatchInfo.Capture(error).Throw();
            }

            public override void OperationStarted() => Interlocked.Increment(ref operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref operations);

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

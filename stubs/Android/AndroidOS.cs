// Stand-in for the small Android OS and Java types the Android head calls (Mono.Android's Android.OS,
// Android.Graphics, Android.Util, Android.Widget, Android.Net, Android.Provider, Android.Runtime,
// Android.Views and Java.IO): bundles, the OS version (this phone runs Android 12, API 31), the phone's
// storage folders (kept under the machine's temp folder), wake locks, bitmaps of resources, logcat,
// toasts and URIs. Toasts, wake locks and log lines are printed and recorded for tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, object> values;

        public Bundle() { values = new Dictionary<string, object>(); }

        public Bundle(Bundle other) { values = new Dictionary<string, object>(other.values); }

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value as string : null;

        public bool ContainsKey(string key) => values.ContainsKey(key);

        internal void Put(string key, object value) => values[key] = value;

        internal void PutAll(Bundle other)
        {
            foreach (var pair in other.values)
                values[pair.Key] = pair.Value;
        }

        public override string ToString()
            => "Bundle[{" + string.Join(", ", values.Select(p => p.Key + "=" + (p.Value is string[] a ? "[" + string.Join(", ", a) + "]" : p.Value))) + "}]";
    }

    public enum BuildVersionCodes
    {
        O = 26,
        S = 31,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.S;
        }
    }

    /// <summary>The phone's storage: real folders under the machine's temp folder.</summary>
    public static class Environment
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "android-phone");

        public static string DirectoryDownloads => "Download";

        public static string DirectoryDocuments => "Documents";

        public static Java.IO.File DataDirectory => new Java.IO.File(Path.Combine(root, "data"));

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = Path.Combine(root, "storage", "emulated", "0", type);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1,
    }

    public class PowerManager
    {
        static readonly PowerManager instance = new PowerManager();

        public static PowerManager FromContext(Android.Content.Context context) => instance;

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(levelAndFlags, tag);

        /// <summary>Keeps the CPU on while held; counts acquires, and a release with none held fails as on Android.</summary>
        public class WakeLock
        {
            readonly WakeLockFlags flags;
            readonly string tag;
            int held;

            internal WakeLock(WakeLockFlags flags, string tag) { this.flags = flags; this.tag = tag; }

            public bool IsHeld => Volatile.Read(ref held) > 0;

            public void Acquire() => Phone.Record("wakelock", $"acquire {flags} \"{tag}\" (held {Interlocked.Increment(ref held)})", this);

            public void Release()
            {
                int now = Interlocked.Decrement(ref held);
                if (now < 0)
                {
                    Interlocked.Increment(ref held);
                    throw new InvalidOperationException("WakeLock under-locked " + tag);
                }
                Phone.Record("wakelock", $"release {flags} \"{tag}\" (held {now})", this);
            }
        }
    }
}

namespace Android.Graphics
{
    /// <summary>A bitmap decoded from a drawable resource; it remembers which one.</summary>
    public class Bitmap
    {
        internal Bitmap(int resourceId) { ResourceId = resourceId; }
        public int ResourceId { get; }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => new Bitmap(id);
    }
}

namespace Android.Util
{
    /// <summary>Logcat: each line is printed and recorded as "log".</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            Phone.Record("log", level + "/" + tag + ": " + msg, msg);
            return msg?.Length ?? 0;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast
    {
        readonly string text;
        readonly ToastLength duration;

        Toast(string text, ToastLength duration) { this.text = text; this.duration = duration; }

        /// <summary>As on Android, a toast can only be made on a thread with a looper: here, the main thread.</summary>
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration)
        {
            if (!Phone.IsMainThread)
                throw new InvalidOperationException("Can't toast on a thread that has not called Looper.prepare()");
            return new Toast(text, duration);
        }

        public void Show() => Phone.Record("toast", text + " (" + duration + ")", text);
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public class Settings
    {
        public const string ActionSettings = "android.settings.SETTINGS";
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids here are fixed at build time; nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Views
{
    /// <summary>Only so that `using Android.Views;` resolves; the head uses nothing from it.</summary>
    public class Window
    {
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }

        public string AbsolutePath { get; }

        public File ParentFile
        {
            get
            {
                var parent = System.IO.Path.GetDirectoryName(AbsolutePath);
                return parent == null ? null : new File(parent);
            }
        }

        public override string ToString() => AbsolutePath;
    }
}

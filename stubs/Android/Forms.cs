// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init and
// FormsAppCompatActivity.LoadApplication. Forms.Init gives Xamarin.Forms a headless platform on the
// phone stand-in: runtime platform "Android", the phone's main thread for BeginInvokeOnMainThread,
// its timers for Device.StartTimer, named font sizes, the loaded assemblies (so [assembly: Dependency]
// registers), system resources, the app's private files (the image cache) and the store of
// Application.Properties (kept while the process lives). LoadApplication shows the app's main page
// on the phone's screen (Screen.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    using Xamarin.Forms.Platform.Android;

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            Device.PlatformServices = new PhonePlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneResources>();
            DependencyService.Register<IDeserializer, PhoneStorage>();
            Screen.Init();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            Screen.Show(application);
        }
    }

    sealed class PhonePlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !global::Android.Phone.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Fixed at Light in this stub, whereas Xamarin.Forms on Android reads the device's
        /// night-mode setting, so a dark theme is never reported here.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => global::Android.Phone.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => global::Android.Phone.StartTimer(interval, callback);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
            => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        // Text sizes in sp, as this phone shows them.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Default => typeof(InputView).IsAssignableFrom(targetElementType) || typeof(SearchBar).IsAssignableFrom(targetElementType) ? 18 : 14,
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Subtitle => 16,
            NamedSize.Title => 24,
            _ => throw new ArgumentOutOfRangeException(nameof(size)),
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneAppStorage();

        public void OpenUriAction(Uri uri)
            => global::Android.App.Application.Context.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView)
                .SetData(global::Android.Net.Uri.Parse(uri.ToString())).AddFlags(global::Android.Content.ActivityFlags.NewTask));

        public void QuitApplication() => global::Android.Util.Log.Debug("Forms", "QuitApplication");

        // Views have no native size off screen.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    /// <summary>Animation frames, about 60 a second, on the main thread.</summary>
    sealed class PhoneTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer() => timer = new Timer(_ => global::Android.Phone.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>The app's private files (image cache), in the phone's data folder.</summary>
    sealed class PhoneAppStorage : IIsolatedStorageFile
    {
        static readonly string root = global::Android.OS.Environment.DataDirectory.AbsolutePath;

        static string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    sealed class PhoneResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Gives an empty dictionary here, so Device.Styles keys such as TitleStyle resolve to
        /// nothing, whereas Xamarin.Forms on Android fills them with its own text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The app's saved Application.Properties, kept for the life of the process.</summary>
    sealed class PhoneStorage : IDeserializer
    {
        /// <summary>
        /// Held only in memory in this stub, whereas Xamarin.Forms writes the properties to a file
        /// in the app's isolated storage and reads them back after a restart.
        /// </summary>
        static readonly Dictionary<string, object> saved = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (saved)
                return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (saved)
            {
                saved.Clear();
                foreach (var pair in properties)
                    saved[pair.Key] = pair.Value;
            }
            return Task.CompletedTask;
        }
    }
}

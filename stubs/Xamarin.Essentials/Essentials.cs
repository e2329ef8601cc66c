// Stand-in for the phone features of Xamarin.Essentials that the pages call. The served package throws
// for these off a phone, so each request is "shown" (printed) and kept in Requests, where a test can
// see it. ColorConverters.FromHex does the real conversion.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// What the phone was asked to do, in order: "Share: title | text", "Browser: url", "PhoneDialer: number".
    /// </summary>
    public static class PhoneRequests
    {
        public static readonly List<string> Requests = new List<string>();

        internal static void Show(string request)
        {
            lock (Requests) Requests.Add(request);
            Console.WriteLine("[phone] " + request);
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            PhoneRequests.Show("Share: " + request.Title + " | " + request.Text);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            PhoneRequests.Show("Browser: " + uri);
            return Task.FromResult(true);
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            PhoneRequests.Show("PhoneDialer: " + number);
        }
    }

    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public static class ColorConverters
    {
        /// <summary>
        /// "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB", with or without the '#'.
        /// </summary>
        public static Color FromHex(string hex)
        {
            hex = hex.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = "";
                foreach (var c in hex) expanded += new string(c, 2);
                hex = expanded;
            }
            if (hex.Length == 6)
                hex = "FF" + hex;
            if (hex.Length != 8)
                throw new ArgumentException("Not a hex colour: " + hex);
            return Color.FromArgb(int.Parse(hex, NumberStyles.HexNumber));
        }
    }
}

/*
 * Supplies Android-specific locations to shared code through the dependency service: the asset
 * folder as a file URL base for bundled content, and the public Downloads and Documents
 * directories on external storage as absolute paths.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DorvoTix.Droid;
using DorvoTix.Services;
[assembly: Xamarin.Forms.Dependency(typeof(BaseUrl_Android))]
namespace DorvoTix.Droid
{
    public class BaseUrl_Android : IBaseUrl
    {
        public string Get() { return "file:///android_asset/"; }

        public string GetDownloadFolderPath()
        {
            return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
        }
        public string GetDocumentFolderPath()
        {
            return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).AbsolutePath;
        }
    }
}

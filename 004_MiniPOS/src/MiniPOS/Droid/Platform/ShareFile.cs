/*
 * Shares a file through the Android send chooser and is registered as a Xamarin.Forms dependency
 * service. Show picks a MIME type from the extension, attaches the file with the title and
 * message, and starts the chooser from the application context.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using MiniPOS.Droid.Platform;
using MiniPOS.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ShareFile))]
namespace MiniPOS.Droid.Platform
{
    public class ShareFile : IShareFile
    {
        private readonly Context _context;

        public ShareFile()
        {
            _context = Application.Context;

        }

        public Task Show(string title, string message, string filePath)
        {

            // Takes the text after the last dot and lowercases it, so "Report.PDF" gives "pdf".
            // With no dot, LastIndexOf gives -1, the whole path is taken, and the default type
            // applies.
            var documentExtension = filePath.Substring(filePath.LastIndexOf(".") + 1).ToLower();
            string mimeType = string.Empty;
            switch (documentExtension)
            {
                case "pdf":
                    mimeType = "application/pdf";
                    break;
                case "png":
                    mimeType = "image/png";
                    break;
                default:
                    mimeType = "application/octetstream";
                    break;
            }

            var sendIntent = new Intent(Intent.ActionSend);
            sendIntent.SetType(mimeType);
            // A file:// URI may not leave the app from Android 7 on, so the file goes out as a
            // content URI of the app's file provider (see AndroidManifest.xml).
            sendIntent.PutExtra(Intent.ExtraStream, AndroidX.Core.Content.FileProvider.GetUriForFile(_context, _context.PackageName + ".fileprovider", new Java.IO.File(filePath)));
            sendIntent.PutExtra(Intent.ExtraText, message ?? string.Empty);
            sendIntent.PutExtra(Intent.ExtraSubject, title ?? string.Empty);

            var intentchooser = Intent.CreateChooser(sendIntent, title ?? string.Empty);
            intentchooser.SetFlags(ActivityFlags.ClearTop);
            // NewTask is needed because the chooser is started from the application context rather
            // than from an activity.
            intentchooser.SetFlags(ActivityFlags.NewTask);
            _context.StartActivity(intentchooser);
            // The task completes once the chooser is started, not when the user picks a target.
            return Task.FromResult(true);
        }
    }
}

// Stands in for Android.Content of Mono.Android: Context (assets, app files, starting activities, system services), Intent,
// broadcast receivers, the package manager and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768 }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x04000000, NewTask = 0x10000000 }

    public abstract class Context : Java.Lang.Object
    {
        public abstract AssetManager Assets { get; }
        public abstract Stream OpenFileOutput(string name, FileCreationMode mode);
        public abstract void StartActivity(Intent intent);
        public abstract PackageManager PackageManager { get; }
        public abstract string PackageName { get; }
        public abstract Resources Resources { get; }
        public abstract Java.Lang.Object GetSystemService(string name);

        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";
    }

    public class ContextWrapper : Context
    {
        /// <summary>The installed app: the program's folder holds Assets/ and AndroidManifest.xml.</summary>
        internal static readonly string AppDir = AppContext.BaseDirectory;
        internal static readonly XElement manifest = XElement.Load(Path.Combine(AppDir, "AndroidManifest.xml"));
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public override AssetManager Assets { get; } = new AssetManager(Path.Combine(AppDir, "Assets"));

        /// <summary>A file in the app's own files folder, which is the Personal folder.</summary>
        public override Stream OpenFileOutput(string name, FileCreationMode mode)
        {
            if (name.Contains('/')) throw new ArgumentException($"File {name} contains a path separator");
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name);
            // The WorldReadable and WorldWriteable flags are ignored here, while Android 7 and
            // later throw a SecurityException for them in an app targeting 24 or later.
            return new FileStream(path, mode.HasFlag(FileCreationMode.Append) ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        public override void StartActivity(Intent intent)
        {
            if (!(this is Android.App.Activity) && !intent.Flags.HasFlag(ActivityFlags.NewTask))
                throw new Java.Lang.Throwable("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            // Android 7 and later, for an app targeting 24 or later, as this one does.
            var target = intent.Extras.TryGetValue(Intent.ExtraIntent, out var chosen) ? (Intent)chosen : intent;
            if (target.Extras.TryGetValue(Intent.ExtraStream, out var stream) && stream.ToString().StartsWith("file://"))
                throw new Java.Lang.Throwable($"android.os.FileUriExposedException: {stream} exposed beyond app through ClipData.Item.getUri()");
            Android.App.Activity.Launch(intent);
        }

        public override PackageManager PackageManager { get; } = new ManifestPackageManager(manifest);

        public override string PackageName => (string)manifest.Attribute("package");

        public override Resources Resources { get; } = new Resources();

        static readonly Android.App.AlarmManager alarmManager = new Android.App.AlarmManager();
        static readonly Android.App.NotificationManager notificationManager = new Android.App.NotificationManager();

        /// <summary>
        /// Only the alarm and notification services exist here, and any other name gives null,
        /// while Android returns its service for each name it defines.
        /// </summary>
        public override Java.Lang.Object GetSystemService(string name) =>
            name == AlarmService ? alarmManager : name == NotificationService ? notificationManager : null;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        internal const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        internal const string ExtraIntent = "android.intent.extra.INTENT";
        internal const string ExtraTitle = "android.intent.extra.TITLE";

        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();
        internal string Action, Type;
        internal Type Component;
        internal ActivityFlags Flags;

        public Intent(string action) { Action = action; }

        public Intent(Context packageContext, Type type) { Component = type; }

        public Intent SetType(string type) { Type = type; return this; }

        public Intent PutExtra(string name, Android.OS.IParcelable value) { Extras[name] = value; return this; }

        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }

        public Intent PutExtra(string name, int value) { Extras[name] = value; return this; }

        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var value) ? value as string : null;

        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras[ExtraIntent] = target;
            chooser.Extras[ExtraTitle] = title;
            return chooser;
        }

        public override string ToString() => string.Join(" ", new[] { Action ?? Component?.Name, Type }.Concat(Extras.Select(e => $"{e.Key.Split('.').Last()}={e.Value}")).Where(s => s != null));
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum PackageInfoFlags { }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }

    public abstract class PackageManager : Java.Lang.Object
    {
        public abstract PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags);
    }

    sealed class ManifestPackageManager : PackageManager
    {
        readonly XElement manifest;

        public ManifestPackageManager(XElement manifest) { this.manifest = manifest; }

        public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Android throws PackageManager.NameNotFoundException for an unknown package, but this
            // stub throws a plain Throwable, so a catch of the former would not catch it.
            if (packageName != (string)manifest.Attribute("package")) throw new Java.Lang.Throwable(packageName);
            return new PackageInfo { VersionName = (string)manifest.Attribute(ContextWrapper.AndroidNs + "versionName") };
        }
    }
}

namespace Android.Content.Res
{
    public sealed class AssetManager : Java.Lang.Object
    {
        readonly string dir;

        internal AssetManager(string dir) { this.dir = dir; }

        public Stream Open(string fileName)
        {
            var path = Path.Combine(dir, fileName);
            if (!File.Exists(path)) throw new Java.IO.IOException(fileName);
            return File.OpenRead(path);
        }
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>The id of the app's Resource.&lt;type&gt; constant of that name, 0 if there is none.</summary>
        public virtual int GetIdentifier(string name, string defType, string defPackage)
        {
            // This stub ignores defPackage and does not parse a fully qualified package:type/name,
            // while Android honours both.
            var ids = Assembly.GetEntryAssembly()?.GetTypes().FirstOrDefault(t => t.DeclaringType?.Name == "Resource" && string.Equals(t.Name, defType, StringComparison.OrdinalIgnoreCase));
            return ids?.GetField(name) is FieldInfo f && f.IsLiteral ? (int)f.GetRawConstantValue() : 0;
        }
    }
}

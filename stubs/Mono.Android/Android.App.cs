// Stands in for Android.App of Mono.Android: activities with their lifecycle and back stack, the application context.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
        public bool NoHistory { get; set; }
    }

    public class Application : ContextWrapper
    {
        static Context context;

        public static Context Context => context ??= new Application();
    }

    public class Activity : ContextWrapper
    {
        enum State { New, Created, Started, Resumed, Stopped, Destroyed }

        /// <summary>The back stack; the last one is on the screen.</summary>
        internal static readonly List<Activity> Stack = new List<Activity>();
        /// <summary>An intent no activity of the app handles (the system's share sheet, a browser ...).</summary>
        internal static event Action<Intent> Unresolved;

        State state;
        readonly ActivityAttribute attribute;
        readonly Window window = new PhoneWindow();
        bool finishing;

        public Activity()
        {
            attribute = GetType().GetCustomAttribute<ActivityAttribute>();
            RequestedOrientation = attribute?.ScreenOrientation ?? ScreenOrientation.Unspecified;
        }

        /// <summary>
        /// These base methods do nothing, and this stub never checks that overrides call them;
        /// Android throws SuperNotCalledException when an override of a lifecycle method skips the
        /// base call.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public virtual ScreenOrientation RequestedOrientation { get; set; }

        public virtual Window Window => window;

        public virtual void Finish()
        {
            if (finishing) return;
            finishing = true;
            Looper.MainLooper.Post(() =>
            {
                bool top = Stack.LastOrDefault() == this;
                Stack.Remove(this);
                if (top && Stack.Count > 0) Stack[^1].MoveTo(State.Resumed);
                MoveTo(State.Destroyed);
                if (Stack.Count == 0) Looper.MainLooper.Quit();
            });
        }

        /// <summary>Creates the intent's activity on the main thread and brings it on top; the one below stops.</summary>
        internal static void Launch(Intent intent)
        {
            // An implicit intent goes to the Unresolved event here, while Android looks for an app
            // that handles it and throws ActivityNotFoundException when none does.
            if (intent.Component == null) { Unresolved?.Invoke(intent); return; }
            Looper.MainLooper.Post(() =>
            {
                var previous = Stack.LastOrDefault();
                previous?.MoveTo(State.Started);
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                Stack.Add(activity);
                activity.MoveTo(State.Resumed);
                if (previous == null) return;
                previous.MoveTo(State.Stopped);
                if (previous.attribute?.NoHistory == true) previous.Finish();
            });
        }

        void MoveTo(State target)
        {
            while (state != target && state != State.Destroyed)
            {
                switch (state)
                {
                    case State.New: state = State.Created; OnCreate(null); break;
                    case State.Created: state = State.Started; OnStart(); break;
                    case State.Started when target == State.Resumed: state = State.Resumed; OnResume(); break;
                    case State.Started: state = State.Stopped; OnStop(); break;
                    case State.Resumed: state = State.Started; OnPause(); break;
                    case State.Stopped when target == State.Destroyed: state = State.Destroyed; OnDestroy(); break;
                    case State.Stopped: state = State.Started; OnRestart(); OnStart(); break;
                }
            }
        }
    }
}

// Stands in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: runs the Xamarin.Forms application on the text screen.
using AndroidX.AppCompat.App;
using Bundle = Android.OS.Bundle;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application application;
        Screen screen;
        bool started, restarting;

        /// <summary>
        /// These are stored but never read in this stub, whereas Xamarin.Forms inflates these
        /// layout resources for its toolbar and tabs.
        /// </summary>
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.SetCurrentApplication(application);
            screen = new Screen(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started) application?.SendStart();
            else if (restarting) application?.SendResume();
            started = true;
            restarting = false;
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            restarting = true;
        }

        protected override void OnStop()
        {
            application?.SendSleep();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            screen?.Close();
            base.OnDestroy();
        }

        /// <summary>A modal page or the main page handles Back first (pops, closes the flyout); else the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (screen != null && screen.SendBackButtonPressed()) return;
            base.OnBackPressed();
        }
    }
}

/*
 * Checks that a saved reminder is posted as a notification no earlier than its time, and that
 * saving with reminders switched off cancels a pending one, by reading the notifications log from
 * the Personal folder.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using MiniPOS.Tests.Sale;
using MiniPOS.ViewModels;
using MiniPOS.ViewModels.Base;
using Xunit;
using Finished = MiniPOS.Tests.Backend.BackendTests.Finished;

namespace MiniPOS.Tests.Reminders
{
    [Collection("Backend")]
    public class ReminderTests
    {
        static ReminderTests()
        {
            // Points XDG_DOCUMENTS_DIR at a new temporary directory before any test here runs, so
            // the log read below starts absent.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateTempSubdirectory("documents").FullName);
            // Runs the main looper on a background thread; since that thread starts
            // asynchronously, the test waits until MainLooper is set.
            new Thread(() => { Looper.PrepareMainLooper(); Looper.Loop(); }) { IsBackground = true }.Start();
        }

        static async Task Save(bool on, string message, DateTime at)
        {
            var vm = ViewModelLocator.Resolve<RemindViewModel>();
            (vm.NotificationONOFF, vm.MessageText, vm.SelectedDate, vm.SelectedTime) = (on, message, at.Date, at.TimeOfDay);
            await Finished.Run(vm.SaveCommand);
        }

        [Fact]
        public async Task A_reminder_is_posted_at_its_time_and_a_cancelled_one_never()
        {
            TestPlatform.Start();
            while (Looper.MainLooper == null) await Task.Delay(10);
            var log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "notifications.log");
            var at = DateTime.Now.AddSeconds(1);

            await Save(true, "Zatvori kasu", at);
            Assert.False(File.Exists(log));
            // Polls for the log up to 100 times 50 ms, that is 5 seconds.
            for (int i = 0; i < 100 && !File.Exists(log); i++) await Task.Delay(50);
            Assert.True(DateTime.Now >= at);
            Assert.EndsWith(" 1 \"DldPOS\" \"Zatvori kasu\"", File.ReadAllLines(log)[0]);

            await Save(true, "Otkazano", DateTime.Now.AddSeconds(1));
            // Saving with the switch off and no message must cancel the reminder scheduled one
            // second earlier; the 1.5 s wait goes past its time.
            await Save(false, null, DateTime.Now);
            await Task.Delay(1500);
            Assert.DoesNotContain("Otkazano", File.ReadAllText(log));
        }
    }
}

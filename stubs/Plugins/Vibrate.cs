// Stands in for Plugin.Vibrate (Xam.Plugins.Vibrate): a vibration is reported on the screen and in the log.
using System;

namespace Plugin.Vibrate.Abstractions
{
    public interface IVibrate
    {
        void Vibration(TimeSpan? vibrateSpan = null);
    }
}

namespace Plugin.Vibrate
{
    public class VibrateImplementation : Abstractions.IVibrate
    {
        public void Vibration(TimeSpan? vibrateSpan = null)
        {
            var time = vibrateSpan ?? TimeSpan.FromMilliseconds(500);
            DeviceLog.Report($"Vibration {(int)time.TotalMilliseconds} ms");
        }
    }

    public static class CrossVibrate
    {
        static readonly Lazy<Abstractions.IVibrate> _implementation = new Lazy<Abstractions.IVibrate>(() => new VibrateImplementation());

        public static Abstractions.IVibrate Current => _implementation.Value;
    }
}

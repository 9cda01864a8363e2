using System;

namespace Fiskalizacija
{
    public static class DatumExtensions
    {
        /// <summary>
        /// The service takes times to the second, so the fraction is dropped and the kind kept.
        /// </summary>
        public static DateTime FixDate(this DateTime datum)
        {
            return new DateTime(datum.Ticks - datum.Ticks % TimeSpan.TicksPerSecond, datum.Kind);
        }

        /// <summary>
        /// A UTC time becomes the device's local time (the time sent with its offset), to the
        /// second; other times are only cut to the second.
        /// </summary>
        public static DateTime LokalnoVreme(this DateTime datum, bool zadrziVrstu)
        {
            if (datum.Kind == DateTimeKind.Utc) datum = datum.ToLocalTime();
            return zadrziVrstu ? datum.FixDate() : DateTime.SpecifyKind(datum, DateTimeKind.Local).FixDate();
        }
    }
}

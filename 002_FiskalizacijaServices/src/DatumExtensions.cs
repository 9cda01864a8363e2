using System;
using System.Linq;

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

        /// <summary>
        /// True when the device keeps the time of Belgrade (and Podgorica), winter and summer.
        /// </summary>
        public static bool IsBelgradeTimeZone()
        {
            try
            {
                var beograd = TimeZoneInfo.FindSystemTimeZoneById("Europe/Belgrade");
                var godina = DateTime.UtcNow.Year;
                return new[] { new DateTime(godina, 1, 15, 12, 0, 0, DateTimeKind.Utc), new DateTime(godina, 7, 15, 12, 0, 0, DateTimeKind.Utc) }
                    .All(d => TimeZoneInfo.Local.GetUtcOffset(d) == beograd.GetUtcOffset(d));
            }
            catch (TimeZoneNotFoundException)
            {
                return false;
            }
        }
    }
}

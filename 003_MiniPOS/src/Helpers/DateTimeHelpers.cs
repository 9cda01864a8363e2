using System;

namespace MiniPOS.Helpers
{
    /// <summary>
    /// Dates are stored as milliseconds since 1970-01-01 and read back with
    /// new DateTime(1970, 1, 1).AddMilliseconds, so no time-zone shift is applied either way.
    /// </summary>
    public static class DateTimeHelpers
    {
        private static readonly DateTime Pocetak = new DateTime(1970, 1, 1);

        public static long GetDate()
        {
            return GetDate(DateTime.Now);
        }

        public static long GetDate(DateTime date)
        {
            return (long)(date - Pocetak).TotalMilliseconds;
        }
    }
}

/*
 * Maps a report PeriodType to its localized header text. A custom period also inserts the chosen
 * from and to dates into the header.
 */
using MiniPOS.Models;
using MiniPOS.Resources.Texts;
using System;

namespace MiniPOS.Helpers
{
    public static class GenerateReportTypeHeader
    {
        public static string GetReportHeader(PeriodType periodType, DateTime? fromDate, DateTime? toDate)
        {
            switch (periodType)
            {
                case PeriodType.Today:
                    return AppResources.Today;
                
                case PeriodType.Yesterday:
                    return AppResources.Yesterday;
                
                case PeriodType.LastWeek:
                    return AppResources.Lastweek;
                
                case PeriodType.LastMonth:
                    return AppResources.Lastmonth;
                
                case PeriodType.ThisMonth:
                    return AppResources.Thismonth;
                case PeriodType.Option:
                    // Option needs both dates; a null fromDate or toDate makes .Value throw
                    // InvalidOperationException. The dates are formatted with DATE_FORMAT_DDMMYYYY
                    // and passed as the first and second format arguments.
                    return string.Format(AppResources.CustomPeriod, 
                        fromDate.Value.ToString(SystemConstant.DATE_FORMAT_DDMMYYYY), 
                        toDate.Value.ToString(SystemConstant.DATE_FORMAT_DDMMYYYY));
                // Any other value, including enum values not listed above, gets the SelectPeriod
                // prompt.
                default:
                    return AppResources.SelectPeriod;
            }
        }
    }
}

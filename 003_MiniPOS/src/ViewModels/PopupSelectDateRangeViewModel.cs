/*
 * Lets the user pick a report period, either one of the PeriodType values or a custom date range.
 * Periods holds one header per enum value in GetValues order, and SelectedPeriodIndex is cast
 * straight to and from PeriodType. OK turns the choice into concrete dates relative to today and
 * stretches the end to the last second of its day. It then sends a SelectReportPeriod under that
 * key and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MiniPOS.Helpers;
using MiniPOS.Models;
using MiniPOS.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// Picks a report period, one of the fixed periods or a range of dates, and sends it as
    /// "SelectReportPeriod".
    /// </summary>
    public class PopupSelectDateRangeViewModel : ViewModelBase
    {
        /// <summary>
        /// Type of the period, which OkCommand reads to compute the dates.
        /// </summary>
        private PeriodType _periodType = PeriodType.Today;
        private DateTime _fromDate = DateTime.Today;
        private DateTime _toDate = DateTime.Today;

        public List<string> Periods { get; } = new List<string>();

        public PopupSelectDateRangeViewModel()
        {
            foreach (PeriodType periodType in Enum.GetValues(typeof(PeriodType)))
            {
                // The headers are built once with today's dates, before InitializeAsync can change
                // FromDate or ToDate.
                Periods.Add(GenerateReportTypeHeader.GetReportHeader(periodType, FromDate, ToDate));
            }
        }

        public int SelectedPeriodIndex
        {
            get { return (int)_periodType; }
            set
            {
                // A negative index, such as -1 from a picker with nothing selected, is stored as
                // 0.
                _periodType = (PeriodType)Math.Max(0, value);
                RaisePropertyChanged(() => SelectedPeriodIndex);
                // IsOption depends on the type, so it is raised along with the index.
                RaisePropertyChanged(() => IsOption);
            }
        }

        public bool IsOption => _periodType == PeriodType.Option;

        public DateTime FromDate
        {
            get { return _fromDate; }
            set { _fromDate = value; RaisePropertyChanged(() => FromDate); }
        }

        public DateTime ToDate
        {
            get { return _toDate; }
            set { _toDate = value; RaisePropertyChanged(() => ToDate); }
        }

        public override Task InitializeAsync(object navigationData)
        {
            if (navigationData is SelectReportPeriod period)
            {
                // The time of day is dropped. OkCommand adds the end-of-day time back.
                FromDate = period.FromDate.Date;
                ToDate = period.ToDate.Date;
                SelectedPeriodIndex = (int)period.PeriodType;
            }
            return Task.CompletedTask;
        }

        public ICommand OkCommand => new Command(async () =>
        {
            var today = DateTime.Today;
            var from = FromDate.Date;
            var to = ToDate.Date;
            // Any type not listed here, Option among them, keeps the FromDate and ToDate picked by
            // the user.
            switch (_periodType)
            {
                case PeriodType.Today:
                    from = to = today;
                    break;
                case PeriodType.Yesterday:
                    from = to = today.AddDays(-1);
                    break;
                case PeriodType.LastWeek:
                    // Seven days including today: on the 10th, the range runs from the 4th to the
                    // 10th.
                    from = today.AddDays(-6);
                    to = today;
                    break;
                case PeriodType.LastMonth:
                    // On 15 March, from is 1 February and to is the last day of February, the 28th
                    // or 29th.
                    from = new DateTime(today.Year, today.Month, 1).AddMonths(-1);
                    to = from.AddMonths(1).AddDays(-1);
                    break;
                case PeriodType.ThisMonth:
                    // From the 1st of the current month up to today.
                    from = new DateTime(today.Year, today.Month, 1);
                    to = today;
                    break;
            }
            // The end becomes 23:59:59 of its day, so a filter that includes the end covers the
            // whole last day. For example, 10th 00:00 becomes 10th 23:59:59.
            MessagingCenter.Send(new SelectReportPeriod { PeriodType = _periodType, FromDate = from, ToDate = to.AddDays(1).AddSeconds(-1) }, "SelectReportPeriod");
            await PopupNavigation.Instance.PopAsync();
        });

        public ICommand CancelCommand => new Command(async () => await PopupNavigation.Instance.PopAsync());
    }
}

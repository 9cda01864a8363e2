/*
 * Checks the price helpers and small model rules from DataModel. These cover splitting a gross
 * price into net and tax, the discount flag on a Z report, and how BaseModel turns stored
 * millisecond counts and the Deleted flag into a date and a bool. Each test builds its values
 * inline, so the tests share no state.
 */
using DataModel;
using DataModel.Base;
using DataModel.DTO;
using Xunit;

namespace MiniPOS.Tests.DataModelRules
{
    public class TaxRulesTests
    {
        /// <summary>
        /// Net is gross divided by one plus rate/100, kept to four decimals: 12.00 / 1.20 = 10.00,
        /// 1.00 / 1.21 = 0.826446… gives 0.8264, and 9.99 / 1.07 = 9.336448… gives 9.3364.
        /// </summary>
        [Theory]
        [InlineData("12.00", "20", "10.00")]
        [InlineData("1.00", "21", "0.8264")]
        [InlineData("9.99", "7", "9.3364")]
        public void CenaBezPDV_splits_gross_price_at_four_decimals(string cena, string stopa, string neto)
        {
            // Decimals cannot be attribute arguments, so the cases arrive as strings and are
            // parsed with the invariant culture, which reads the point the same under any machine
            // locale.
            Assert.Equal(decimal.Parse(neto, System.Globalization.CultureInfo.InvariantCulture),
                decimal.Parse(cena, System.Globalization.CultureInfo.InvariantCulture)
                    .CenaBezPDV(decimal.Parse(stopa, System.Globalization.CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void Zero_price_or_rate_needs_no_division()
        {
            Assert.Equal(0m, 0m.CenaBezPDV(21m));
            Assert.Equal(5m, 5m.CenaBezPDV(0m));

            var zeroRate = 5m.PriceInfo(0m);
            Assert.Equal(5m, zeroRate.NetPrice);
            Assert.Equal(0m, zeroRate.TaxValue);
        }

        [Fact]
        public void PriceInfo_net_plus_tax_gives_back_the_price_and_matches_CenaBezPDV()
        {
            var info = 12.1m.PriceInfo(21m);
            Assert.Equal(10m, info.NetPrice);
            Assert.Equal(2.1m, info.TaxValue);
            Assert.Equal(info.Price, info.NetPrice + info.TaxValue);
            Assert.Equal(12.1m.CenaBezPDV(21m), info.NetPrice);

            // The double overload is compared to six decimal places, since 12.1 / 1.21 in binary
            // floating point need not give exactly 10.
            var d = 12.1d.PriceInfo(21d);
            Assert.Equal(10d, d.NetPrice, 6);
            Assert.Equal(2.1d, d.TaxValue, 6);
        }

        [Fact]
        public void Discount_report_follows_its_total()
        {
            var report = new DataModel.DTO.ZReport();
            Assert.False(report.DiscountReport.HasDiscount);
            report.DiscountReport.Total = 3m;
            Assert.True(report.DiscountReport.HasDiscount);
            report.DiscountReport.Total = 0m;
            Assert.False(report.DiscountReport.HasDiscount);
        }

        [Fact]
        public void Model_dates_are_milliseconds_since_1970_and_only_one_is_deleted()
        {
            // 86400000 ms is one day, so CreatedDateValue is 1970-01-02, while an unset
            // UpdatedDate reads as default(DateTime) rather than the epoch. Deleted = 2 does not
            // count as deleted; only 1 does.
            var model = new BaseModel { CreatedDate = 86400000, Deleted = 2 };
            Assert.Equal(new System.DateTime(1970, 1, 2), model.CreatedDateValue);
            Assert.Equal(default(System.DateTime), model.UpdatedDateValue);
            Assert.False(model.IsDeleted);
            model.Deleted = 1;
            Assert.True(model.IsDeleted);
        }
    }
}

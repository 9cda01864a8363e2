/*
 * Splits a tax-inclusive price into a net price and a tax amount. CenaBezPDV returns only the net
 * price. The three PriceInfo overloads cast decimal, float or double input to decimal, share
 * GetPriceInfo, and cast the result back. Both paths use the same steps: scale by 10000, divide by
 * one plus the rate over 100, round to whole scaled units, then subtract.
 */
using System;

namespace DataModel
{
    public static class TaxExtensions
    {
        public static decimal CenaBezPDV(this decimal cena, decimal stopa)
        {
            // A zero price returns 0, and a zero rate returns the price unchanged, so no double
            // arithmetic runs.
            if (cena == 0) return 0;
            if (stopa == 0) return cena;

            double iznosPDV = 0;
            double stopaPDV = 0;
            double osnovicaPDV = 0;
            // Scaling by 10000 lets the rounding keep four decimals. Example: 12.10 at rate 21
            // gives 121000 / 1.21 = 100000, tax (121000 - 100000) / 10000 = 2.1, net 10.00.
            double cena1 = (double)cena * 10000;
            stopaPDV = (double)stopa / 100;

            osnovicaPDV = Math.Round(cena1 / (1 + stopaPDV), 0);

            iznosPDV = (cena1 - osnovicaPDV) / 10000;

            return cena - (decimal)iznosPDV;

        }

        public static PriceInfo<decimal> PriceInfo(this decimal price, decimal taxRate)
        {
            return GetPriceInfo(new PriceInfo<decimal> { Price = price, TaxRate = taxRate });
        }

        public static PriceInfo<float> PriceInfo(this float price, float taxRate)
        {
            // A float that is NaN, infinite or outside the decimal range makes this cast throw
            // OverflowException.
            var info = GetPriceInfo(new PriceInfo<decimal> { Price = (decimal)price, TaxRate = (decimal)taxRate });
            return new PriceInfo<float>
            {
                NetPrice = (float)info.NetPrice,
                Price = (float)info.Price,
                TaxRate = (float)info.TaxRate,
                TaxValue = (float)info.TaxValue
            };
        }

        public static PriceInfo<double> PriceInfo(this double price, double taxRate)
        {
            var info = GetPriceInfo(new PriceInfo<decimal> { Price = (decimal)price, TaxRate = (decimal)taxRate });

            return new PriceInfo<double>
            {
                NetPrice = (double)info.NetPrice,
                Price = (double)info.Price,
                TaxRate = (double)info.TaxRate,
                TaxValue = (double)info.TaxValue
            };
        }

        private static PriceInfo<decimal> GetPriceInfo(PriceInfo<decimal> info)
        {
            decimal stopa = info.TaxRate;
            decimal cena = info.Price;

            // On the early returns, TaxValue keeps the value the caller passed in, which is 0 from
            // the PriceInfo overloads.
            if (cena == 0)
            {
                info.NetPrice = 0;
                return info;
            }

            if (stopa == 0)
            {
                info.NetPrice = cena;
                return info;
            }

            double iznosPDV = 0;
            double stopaPDV = 0;
            double osnovicaPDV = 0;
            double cena1 = (double)cena * 10000;
            stopaPDV = (double)stopa / 100;

            osnovicaPDV = Math.Round(cena1 / (1 + stopaPDV), 0);

            iznosPDV = (cena1 - osnovicaPDV) / 10000;

            // Only the tax goes back through double. The net price is the original decimal minus
            // that tax.
            info.TaxValue = (decimal)iznosPDV;
            info.NetPrice = cena - (decimal)iznosPDV;

            return info;

        }


    }
}

/*
 * Represents one product line on a sale order and notifies bound views through its own
 * PropertyChanged event. Price, Quantity and Discount feed the computed totals. TotalPrice is the
 * line amount after a percentage discount, rounded to 2 places. TotalDiscount is the amount taken
 * off, rounded to 4 places. TotalTax takes out the tax already contained in TotalPrice, using
 * TaxRate as a percentage. The setters of those three inputs announce TotalPrice and
 * TotalPriceStr, but TotalDiscount and TotalTax are never announced, so they are read fresh when
 * needed.
 */
using MiniPOS.Helpers;
using System;
using System.ComponentModel;

namespace MiniPOS.Models
{
    public class ProductInSaleOrder : INotifyPropertyChanged
    {
        /// <summary>
        /// Id raises no notification.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Naziv
        /// </summary>
        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        private string _code;
        /// <summary>
        /// Sifra
        /// </summary>
        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChanged(nameof(Code));
            }
        }
        public byte[] Image { get; set; }


        /// <summary>
        /// Cena
        /// </summary>
        private float _price;
        public float Price
        {
            get => _price;
            set
            {
                _price = value;
                OnPropertyChanged(nameof(Price));
                OnPropertyChanged(nameof(PriceStr));
                // TotalPrice and TotalPriceStr have no fields and are recomputed when read, so the
                // setter must announce them or bound totals go stale.
                OnPropertyChanged(nameof(TotalPrice));
                OnPropertyChanged(nameof(TotalPriceStr));
            }
        }
        public string PriceStr => CurrencyHelpers.FormatPriceWithoutSymbol(Price);


        public string UnitName { get; set; }

        /// <summary>
        /// Količina
        /// </summary>
        private float _quantity;
        public float Quantity
        {
            get => _quantity;
            set
            {
                _quantity = value;
                // A quantity change leaves PriceStr as it is, so only the totals are announced
                // besides Quantity itself.
                OnPropertyChanged(nameof(Quantity));
                OnPropertyChanged(nameof(TotalPrice));
                OnPropertyChanged(nameof(TotalPriceStr));
            }
        }

        /// <summary>
        /// Popust
        /// </summary>
        private float _discount;
        public float Discount
        {
            get => _discount;
            set
            {
                _discount = value;
                OnPropertyChanged(nameof(Discount));
                OnPropertyChanged(nameof(TotalPrice));
                OnPropertyChanged(nameof(TotalPriceStr));
            }
        }

        private string _unitId;
        /// <summary>
        /// JM id
        /// </summary>
        public string UnitId
        {
            get => _unitId;
            // The value is stored without raising PropertyChanged, unlike Name and Code.
            set
            {
                _unitId = value;
            }
        }

        private string _taxId;
        /// <summary>
        /// Stopa PDV
        /// </summary>
        public string TaxId
        {
            get => _taxId;
            // The value is stored without raising PropertyChanged, so a bound view is not told of
            // changes.
            set
            {
                _taxId = value;
            }
        }

        /// <summary>
        /// Naziv tarife
        /// </summary>
        public string TaxName { get; set; }

        /// <summary>
        /// Stopa poreza
        /// </summary>
        public float TaxRate { get; set; }

        /// <summary>
        /// Stanje robe na zalihama
        /// </summary>
        public float StockBalanceQty { get; set; }

        /// <summary>
        /// Discount is a percentage: Price 10, Quantity 3 and Discount 20 give 10 × 3 × 0.8 = 24,
        /// while Discount 0 leaves the full 30.
        /// </summary>
        public float TotalPrice => (float)Math.Round(Price * Quantity * (1f - Discount/100), 2);
        /// <summary>
        /// With the same numbers this gives 10 × 3 × 0.2 = 6. Because of the different rounding,
        /// TotalPrice plus TotalDiscount can differ slightly from Price × Quantity.
        /// </summary>
        public float TotalDiscount => (float)Math.Round(Price * Quantity * (Discount / 100), 4);

        /// <summary>
        /// TotalPrice is treated as tax-inclusive: TotalPrice 24 with TaxRate 20 gives 24 × (1 −
        /// 1/1.2) = 4, and TaxRate 0 gives 0.
        /// </summary>
        public float TotalTax => (float)Math.Round(TotalPrice * (1 - 1 / (1 + TaxRate / 100)), 4);
        public string TotalPriceStr => CurrencyHelpers.FormatPriceWithoutSymbol(TotalPrice);

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            // Without this check, raising the event with no subscribers would throw a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}

/*
 * Represents one product line on a purchase order and notifies bound views through its own
 * PropertyChanged event. PurchaseTotalPrice is computed on each read as PurchasePrice times
 * PurchaseQuantity, so both setters announce it and its text form. PurchasePrice also announces
 * its own text. Both text forms go through CurrencyHelpers.FormatPriceWithoutSymbol.
 */
using MiniPOS.Helpers;
using System.ComponentModel;
using DataModel.Base;

namespace MiniPOS.Models
{
    public class ProductInPurchaseOrder : BaseModel, INotifyPropertyChanged
    {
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
        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChanged(nameof(Code));
            }
        }

        /// <summary>
        /// Image, StockBalanceQty, UnitId and UnitName raise no notification, so bound views are
        /// not told when they change.
        /// </summary>
        public byte[] Image { get; set; }

        private float _purchaseprice;
        public float PurchasePrice
        {
            get => _purchaseprice;
            set
            {
                _purchaseprice = value;
                OnPropertyChanged(nameof(PurchasePrice));
                OnPropertyChanged(nameof(PurchasePriceStr));
                OnPropertyChanged(nameof(PurchaseTotalPrice));
                OnPropertyChanged(nameof(PurchaseTotalPriceStr));
            }
        }
        public string PurchasePriceStr => CurrencyHelpers.FormatPriceWithoutSymbol(PurchasePrice);

        private int _purchasequantity;
        public int PurchaseQuantity
        {
            get => _purchasequantity;
            set
            {
                _purchasequantity = value;
                OnPropertyChanged(nameof(PurchaseQuantity));
                OnPropertyChanged(nameof(PurchaseTotalPrice));
                OnPropertyChanged(nameof(PurchaseTotalPriceStr));
            }
        }

        /// <summary>
        /// Stanje robe na zalihama
        /// </summary>
        public int StockBalanceQty { get; set; }
        public string UnitId { get; set; }
        public string UnitName { get; set; }

        /// <summary>
        /// With PurchasePrice 2.5 and PurchaseQuantity 4 this gives 10; a quantity of 0 gives 0.
        /// </summary>
        public float PurchaseTotalPrice => PurchasePrice * PurchaseQuantity;
        public string PurchaseTotalPriceStr => CurrencyHelpers.FormatPriceWithoutSymbol(PurchaseTotalPrice);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name, but only when there are subscribers.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            // Without this check, raising the event with no subscribers would throw a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public ProductInPurchaseOrder()
        {
        }

    }
}

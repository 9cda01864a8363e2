/*
 * Wraps one product for display. Name, image, category, supplier, unit, tax and the prices are
 * properties that raise change notifications, while Id, Code, Description and MinQuantity are
 * plain auto-properties that notify nothing. Each numeric price field has a read-only string twin
 * formatted through CurrencyHelpers without a currency symbol. Each setter also raises its twin's
 * notification, so the displayed text follows the number.
 */
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.ViewModels.Base;

namespace MiniPOS.ViewModels
{
    public class ProductItemViewModel : ViewModelBase
    {
        private string _name;
        private byte[] _image;

        private Category _category;
        private Supplier _supplier;
        private Unit _unit;
        private Tax _tax;

        private float _price;
        private float _purchasePrice;
        private float _taxRate;
        /// <summary>
        /// These four raise no change notification, so bound views are not refreshed if they change
        /// after binding.
        /// </summary>
        public string Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public int MinQuantity { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(()=>Name);
            }
        }
        public byte[] Image
        {
            get { return _image; }
            set
            {
                _image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        public Category Category
        {
            get { return _category; }
            set
            {
                _category = value;
                RaisePropertyChanged(() => Category);
            }
        }
        public Supplier Supplier
        {
            get { return _supplier; }
            set
            {
                _supplier = value;
                RaisePropertyChanged(() => Supplier);
            }
        }
        public Unit Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                RaisePropertyChanged(() => Unit);
            }
        }
        public Tax Tax
        {
            get { return _tax; }
            set
            {
                _tax = value;
                RaisePropertyChanged(() => Tax);
            }
        }
        public float Price
        {
            get { return _price; }
            set
            {
                _price = value;
                RaisePropertyChanged(()=> Price);
                // PriceStr has no backing field; without this second notification its bound text
                // would keep showing the old price.
                RaisePropertyChanged(() => PriceStr);
            }
        }
        public string PriceStr
        {
            get
            {
                return CurrencyHelpers.FormatPriceWithoutSymbol(Price);
            }
        }
        public float PurchasePrice
        {
            get { return _purchasePrice; }
            set
            {
                _purchasePrice = value;
                RaisePropertyChanged(()=> PurchasePrice);
                // PurchasePriceStr is recomputed from PurchasePrice on every read, so its
                // notification is raised alongside the number's.
                RaisePropertyChanged(() => PurchasePriceStr);
            }
        }
        public float TaxRate
        {
            get { return _taxRate; }
            set
            {
                _taxRate = value;
                RaisePropertyChanged(()=> TaxRate);
                // TaxRateStr is computed from TaxRate, so it is raised here alongside it.
                RaisePropertyChanged(() => TaxRateStr);
            }
        }
        public string PurchasePriceStr
        {
            get
            {
                return CurrencyHelpers.FormatPriceWithoutSymbol(PurchasePrice);
            }
        }
        public string TaxRateStr
        {
            get
            {
                // The tax rate is formatted with the same price formatter as the two price
                // strings.
                return CurrencyHelpers.FormatPriceWithoutSymbol(TaxRate);
            }
        }

    }
}

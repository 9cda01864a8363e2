/*
 * Product import row with private backing fields and DisplayName titles for code, name, supplier,
 * category, unit, purchase price, sale price, minimum stock and tax rate.
 */
using System.ComponentModel;

namespace DataModel.DTO.Imports
{
    public class ProductImportDto
    {
        private string _productCode;
        private string _productName;
        private string _category;
        private string _unit;
        /// <summary>
        /// Prices and the rate are float, so a value such as 0.1 is stored only approximately. The
        /// float PriceInfo overload in TaxExtensions casts to decimal before it calculates.
        /// </summary>
        private float _purchasePrice;
        private float _price;
        private float _taxRate;
        /// <summary>
        /// A non-nullable int, so a missing value reads as 0.
        /// </summary>
        private int _minQty;
        private string _supplierName;

        [DisplayName("Sifra")]
        public string ProductCode
        {
            get { return _productCode; }
            set { _productCode = value; }
        }

        [DisplayName("Naziv")]
        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; }
        }

        /// <summary>
        /// Supplier and category are held as text names, not as ids.
        /// </summary>
        [DisplayName("Dobavljac")]
        public string SupplierName
        {
            get { return _supplierName; }
            set { _supplierName = value; }
        }

        [DisplayName("Kategorija")]
        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }

        [DisplayName("Jm")]
        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        [DisplayName("Nabavna Cijena")]
        public float PurchasePrice
        {
            get { return _purchasePrice; }
            set { _purchasePrice = value; }
        }

        [DisplayName("Cijena")]
        public float Price
        {
            get { return _price; }
            set { _price = value; }
        }

        [DisplayName("Minimalne zalihe")]
        public int MinQuantity
        {
            get { return _minQty; }
            set { _minQty = value; }
        }

        /// <summary>
        /// If passed to the float PriceInfo extension, this value is read as a percentage, because
        /// that code divides it by 100. For example, 21 means 21 %.
        /// </summary>
        [DisplayName("Stopa")]
        public float TaxRate
        {
            get { return _taxRate; }
            set { _taxRate = value; }
        }
    }
}

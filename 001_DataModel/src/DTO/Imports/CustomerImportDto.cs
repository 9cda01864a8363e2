/*
 * Customer import row. Each property has a private backing field and a local-language DisplayName
 * title, so a tool that reads display names through TypeDescriptor sees those titles and not the
 * property names.
 */
using System.ComponentModel;

namespace DataModel.DTO.Imports
{
    public class CustomerImportDto
    {
        private string _customerName;
        private string _customerCode;
        private string _customerType;
        private string _mobile;
        private string _email;
        private string _address;
        private string _taxNumber;
        private int? _discountRate;
        private string _notes;

        /// <summary>
        /// The title Sifra does not match the property name CustomerCode. Anything that matches
        /// columns by display name must use the title.
        /// </summary>
        [DisplayName("Sifra")]
        public string CustomerCode
        {
            get { return _customerCode; }
            set { _customerCode = value; }
        }

        [DisplayName("Naziv Kupca")]
        public string CustomerName
        {
            get { return _customerName; }
            set { _customerName = value; }
        }

        /// <summary>
        /// Free text. CustomerDto instead stores a nullable numeric CustomerTypeId.
        /// </summary>
        [DisplayName("Tip")]
        public string CustomerType
        {
            get { return _customerType; }
            set { _customerType = value; }
        }

        [DisplayName("Telefon")]
        public string Mobile
        {
            get { return _mobile; }
            set { _mobile = value; }
        }

        [DisplayName("Email")]
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        [DisplayName("Adresa")]
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        /// <summary>
        /// The title is Pib, the same field name CustomerDto and CertificateDto use.
        /// </summary>
        [DisplayName("Pib")]
        public string TaxNumber
        {
            get { return _taxNumber; }
            set { _taxNumber = value; }
        }

        /// <summary>
        /// Nullable, so an empty value can stay null. The title marks it as a percentage, so 15
        /// means 15 %.
        /// </summary>
        [DisplayName("Rabat (%)")]
        public int? DiscountRate
        {
            get { return _discountRate; }
            set { _discountRate = value; }
        }

        [DisplayName("Opis")]
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }
    }
}

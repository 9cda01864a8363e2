/*
 * Supplier import row with private backing fields and DisplayName titles for name, code, mobile,
 * email, address, Pib, notes and a default marker.
 */
using System.ComponentModel;

namespace DataModel.DTO.Imports
{
    public class SupplierImportDto
    {
        private string _code;
        private string _name;
        private string _mobile;
        private string _email;
        private string _address;
        private string _taxNumber;
        private string _notes;
        /// <summary>
        /// Stored as text. Its title asks for Y or N, and nothing here converts it to a boolean.
        /// </summary>
        private string _default;

        [DisplayName("Naziv Dobavljaca")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// This title has accented letters, while Naziv Dobavljaca above has none. Matching by
        /// display name must use the exact spelling.
        /// </summary>
        [DisplayName("Šifra Dobavljača")]
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        [DisplayName("Mobilni")]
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

        [DisplayName("Pib")]
        public string TaxNumber
        {
            get { return _taxNumber; }
            set { _taxNumber = value; }
        }

        [DisplayName("Opis")]
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        /// <summary>
        /// The value stays whatever string the source supplied. A blank or lowercase entry is not
        /// normalized here.
        /// </summary>
        [DisplayName("Podrazumevani (Y/N)")]
        public string Default
        {
            get { return _default; }
            set { _default = value; }
        }
    }
}

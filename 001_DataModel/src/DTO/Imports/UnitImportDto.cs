/*
 * Unit import row with name and notes. It has backing fields and the DisplayName titles Name and
 * Description, the same layout as CategoryImportDto.
 */
using System.ComponentModel;

namespace DataModel.DTO.Imports
{
    public class UnitImportDto
    { 
        private string _unitName;
        private string _notes;

        [DisplayName("Name")]
        public string UnitName
        {
            get { return _unitName; }
            set { _unitName = value; }
        }

        [DisplayName("Description")]
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }
    }
}

/*
 * Category import row with private backing fields. The DisplayName attributes give the titles Name
 * and Description, which differ from the property names CategoryName and Notes.
 */
using System.ComponentModel;

namespace DataModel.DTO.Imports
{
    public class CategoryImportDto
    {
        private string _categoryName;
        private string _notes;

        [DisplayName("Name")]
        public string CategoryName
        {
            get { return _categoryName; }
            set { _categoryName = value; }
        }

        [DisplayName("Description")]
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }
    }
}

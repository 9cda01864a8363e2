/*
 * Locally stored supplier that BindData fills from a synced API supplier record, copying the id,
 * contact details and tax fields.
 */
using System.Threading.Tasks;
using DataModel.DTO.Apis;

namespace MiniPOS.Entity
{
    public class Supplier : Base.BaseModel, Models.ISyncTable<SupplierDto>
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public string PdvBroj { get; set; }

        public string PhoneNumber { get; set; }

        public string Email { get; set; }

        public string Address { get; set; }

        public string TaxNumber { get; set; }

        public string Descriptions { get; set; }

        public Task BindData(SupplierDto apiDto, Infrastructure.DbContext dbContext)
        {
            Id = apiDto.Id;
            Code = apiDto.Code;
            Name = apiDto.Name;
            PhoneNumber = apiDto.PhoneNumber;
            PdvBroj = apiDto.PdvBroj;
            Email = apiDto.Email;
            Address = apiDto.Address;
            TaxNumber = apiDto.TaxNumber;
            Descriptions = apiDto.Descriptions;
            // Stored as an int: only a true DTO flag gives 1, anything else gives 0.
            IsDefault = apiDto.IsDefault == true ? 1 : 0;

            // Work is synchronous, so an already completed task is returned.
            return Task.FromResult(1);
        }

        public int IsDefault { get; set; }
    }
}

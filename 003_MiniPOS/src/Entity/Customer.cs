/*
 * Local customer record that BindData fills from a CustomerDto. Most fields are copied as they
 * are, but two are converted to the types this table keeps. The DbContext argument is not read,
 * and the returned task is already complete.
 */
using DataModel.DTO.Apis;
using MiniPOS.Entity.Base;
using MiniPOS.Infrastructure;
using MiniPOS.Models;
using System.Threading.Tasks;

namespace MiniPOS.Entity
{
    public class Customer : BaseModel, ISyncTable<CustomerDto>
    {
        

        public string Name { get; set; }
        public string Code { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string Town { get; set; }
        public string TaxNumber { get; set; }
        public string PdvBroj { get; set; }
        public string Descriptions { get; set; }
        /// <summary>
        /// Kept as an integer flag: 1 for a default customer, 0 otherwise.
        /// </summary>
        public int IsDefault { get; set; }
        public int? CustomerTypeId { get; set; }
        public float? DiscountRate { get; set; }
        public Task BindData(CustomerDto apiDto, DbContext dbContext)
        {
            Id = apiDto.Id;
            Code = apiDto.Code;
            Name = apiDto.Name;
            PhoneNumber = apiDto.PhoneNumber;
            Email = apiDto.Email;
            TaxNumber = apiDto.TaxNumber;
            PdvBroj=apiDto.PdvBroj;
            Address = apiDto.Address;
            Town = apiDto.Town;
            Descriptions = apiDto.Descriptions;
            // Only a value equal to true gives 1; false, and null if the DTO type allows it, both
            // give 0.
            IsDefault = apiDto.IsDefault == true ? 1 : 0;
            CustomerTypeId=apiDto.CustomerTypeId;
            // A null rate stays null, and any other value is cast to float before it is stored.
            DiscountRate = apiDto.DiscountRate == null ? null : (float?)apiDto.DiscountRate;
            return Task.FromResult(1);
        }
    }
}

/*
 * Locally stored tax rate, filled by BindData from a synced API tax record.
 */
using System.Threading.Tasks;

namespace MiniPOS.Entity
{
    public class Tax : Base.BaseModel, Models.ISyncTable<DataModel.DTO.Apis.TaxDto>
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public float TaxRate { get; set; }

        public string Tarifa { get; set; }

        /// <summary>
        /// Joins id, name and the rate rounded to whole numbers, e.g. Id "T1", Name "VAT", rate 17
        /// gives "T1 VAT 17%".
        /// </summary>
        [SQLite.Ignore]
        public string TaxNameStr => $"{Id} {Name} {TaxRate:n0}%";

        public Task BindData(DataModel.DTO.Apis.TaxDto apiDto, Infrastructure.DbContext dbContext)
        {
            Id = apiDto.Id;
            Name = apiDto.Name;
            Tarifa = apiDto.Tarifa;
            Description = apiDto.Description;
            TaxRate = (float)apiDto.TaxRate;

            return Task.FromResult(1);
        }
    }
}

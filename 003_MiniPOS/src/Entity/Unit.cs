/*
 * Locally stored unit of measure, filled synchronously by BindData from a synced API unit record's
 * id, name and description.
 */
using System.Threading.Tasks;

namespace MiniPOS.Entity
{
    public class Unit : Base.BaseModel, Models.ISyncTable<DataModel.DTO.Apis.UnitDto>
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Task BindData(DataModel.DTO.Apis.UnitDto apiDto, Infrastructure.DbContext dbContext)
        {
            Id = apiDto.Id;
            Name = apiDto.Name;
            Description = apiDto.Description;
            return Task.FromResult(1);
        }
    }
}

/*
 * Local category record that takes its Id, Name and Description from a CategoryDto through the
 * ISyncTable contract, without reading the DbContext argument.
 */
using DataModel.DTO.Apis;
using MiniPOS.Entity.Base;
using MiniPOS.Infrastructure;
using MiniPOS.Models;
using System.Threading.Tasks;

namespace MiniPOS.Entity
{
    public class Category : BaseModel, ISyncTable<CategoryDto>
    {
        public string Name { get; set; }

        public string Description { get; set; }
        public Task BindData(CategoryDto apiDto, DbContext dbContext)
        {
            this.Id = apiDto.Id;
            this.Name = apiDto.Name;
            this.Description = apiDto.Description;
            // Returns an already completed task because the copy is synchronous.
            return Task.FromResult(1);

        }
    }
}

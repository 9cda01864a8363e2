/*
 * Local operator record that BindData fills by copying the id, codes, name, password and Demo flag
 * from an OperaterDto, without reading the DbContext argument.
 */
using DataModel.DTO.Apis;
using MiniPOS.Entity.Base;
using MiniPOS.Infrastructure;
using MiniPOS.Models;
using System.Threading.Tasks;

namespace MiniPOS.Entity
{
    public class Operater : BaseModel, ISyncTable<OperaterDto>
    {
        public string OperaterCode { get; set; }
        public string Name { get; set; }
        public string InternalCode { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Nullable, so the flag can be left unset as well as true or false.
        /// </summary>
        public bool? Demo { get; set; }

        public Task BindData(OperaterDto apiDto, DbContext dbContext)
        {
            Id = apiDto.Id;
            OperaterCode = apiDto.OperaterCode;
            Name = apiDto.Name;
            InternalCode = apiDto.InternalCode;
            Password = apiDto.Password;
            Demo = apiDto.Demo;
            return Task.FromResult(1);
        }
    }
}

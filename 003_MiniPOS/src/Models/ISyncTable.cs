using System.Threading.Tasks;
using MiniPOS.Infrastructure;

namespace MiniPOS.Models
{
    /// <summary>
    /// A local row that a pull sync fills from the server's copy.
    /// </summary>
    public interface ISyncTable<TDto>
    {
        Task BindData(TDto apiDto, DbContext dbContext);
    }
}

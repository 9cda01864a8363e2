using DataModel;

namespace MiniPOS.Infrastructure.Repository
{
    /// <summary>
    /// UnitConverter repository offering only the generic table operations.
    /// </summary>
    public interface IUnitConverterRepository : IGenericRepository<UnitConverter>
    {
    }
}

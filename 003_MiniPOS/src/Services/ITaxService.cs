using MiniPOS.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface ITaxService
    {
        Task<ObservableCollection<Tax>> GetAllTaxAsync(Expression<Func<Tax, bool>> expression);
        /// <summary>
        /// The parameters are named unit, but they hold Tax values.
        /// </summary>
        Task<string> InsertTaxAsync(Tax unit);
        Task UpdateTaxAsync(Tax unit);
        Task DeleteTaxAsync(Tax unit);
        Task<int> ImportTaxAsync(IEnumerable<Tax> units);
    }
}

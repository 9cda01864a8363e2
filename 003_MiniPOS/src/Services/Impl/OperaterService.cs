/*
 * Exposes operator rows through IOperaterRepository. Reads wrap the results in an
 * ObservableCollection for binding. Deletion is a soft delete: it sets Deleted and UpdatedDate and
 * saves the row with an update, so the row stays in the table.
 */
using MiniPOS.Entity;
using MiniPOS.Extensions;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure.Repository;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    /// <summary>
    /// Service over the operator repository; deletes mark the row instead of removing it.
    /// </summary>
    public class OperaterService : IOperaterService
    {
        private readonly IOperaterRepository _operaterRepository;

        public OperaterService(IOperaterRepository operaterRepository)
        {
            _operaterRepository = operaterRepository;
        }

        public async Task<ObservableCollection<Operater>> GetAllOperaterAsync(Expression<Func<Operater, bool>> expression)
        {
            var items = await _operaterRepository.GetAsync(expression);
            // A null list becomes an empty collection, so callers can bind the result without a
            // null check.
            if (items != null)
                return items.ToObservableCollection();
            return new ObservableCollection<Operater>();
        }

        public async Task<string> InsertOperaterAsync(Operater operater)
        {
            // Returns the stored key as a string, taken from the repository's AddAsync; null when
            // there is no key.
            return await _operaterRepository.AddAsync(operater);
        }

        public async Task UpdateOperaterAsync(Operater operater)
        {
            await _operaterRepository.UpdateAsync(operater);
        }

        public async Task DeleteOperaterAsync(Operater operater)
        {
            // Marked rows are still returned by GetAllOperaterAsync unless the caller's expression
            // filters on Deleted.
            operater.Deleted = (int)Deleted.Yes;
            operater.UpdatedDate = DateTimeHelpers.GetDate(DateTime.UtcNow.ToLocalTime());
            await _operaterRepository.UpdateAsync(operater);
        }

        public async Task<int> ImportOperaterAsync(IEnumerable<Operater> operaters)
        {
            // Returns the row count reported by the repository's bulk insert.
            return await _operaterRepository.AddRangeAsync(operaters);
        }
    }
}

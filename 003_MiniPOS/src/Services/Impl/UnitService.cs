/*
 * Passes Unit reads and writes straight to the injected repository, adding only two behaviours of
 * its own: a null query result becomes an empty observable collection, and deletion marks the
 * record and saves it through UpdateAsync instead of removing it.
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
    public class UnitService : IUnitService
    {
        private readonly IUnitRepository _unitRepository;

        public UnitService(IUnitRepository unitRepository)
        {
            _unitRepository = unitRepository;
        }

        public async Task<ObservableCollection<Unit>> GetAllUnitAsync(Expression<Func<Unit, bool>> expression)
        {
            var items = await _unitRepository.GetAsync(expression);
            // A null result from the repository yields an empty collection, so callers can bind or
            // enumerate it without a null check.
            if (items != null)
                return items.ToObservableCollection();
            else
                return new ObservableCollection<Unit>();
        }

        public async Task<string> InsertUnitAsync(Unit unit)
        {
            return await _unitRepository.AddAsync(unit);
        }

        public async Task UpdateUnitAsync(Unit unit)
        {
            await _unitRepository.UpdateAsync(unit);
        }

        public async Task DeleteUnitAsync(Unit unit)
        {
            // The caller's Unit object is changed in place before the update is sent.
            unit.Deleted = (int)Deleted.Yes;
            unit.UpdatedDate = DateTimeHelpers.GetDate(DateTime.UtcNow.ToLocalTime());
            await _unitRepository.UpdateAsync(unit);
        }

        public async Task<int> ImportUnitAsync(IEnumerable<Unit> units)
        {
            return await _unitRepository.AddRangeAsync(units);
        }
    }
}

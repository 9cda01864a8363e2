/*
 * Passes Tax reads and writes straight to the injected repository, adding only two behaviours of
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
    public class TaxService : ITaxService
    {
        private readonly ITaxRepository _taxRepository;

        public TaxService(ITaxRepository taxRepository)
        {
            _taxRepository = taxRepository;
        }

        public async Task<ObservableCollection<Tax>> GetAllTaxAsync(Expression<Func<Tax, bool>> expression)
        {
            var items = await _taxRepository.GetAsync(expression);
            // A null result from the repository yields an empty collection, so callers can bind or
            // enumerate it without a null check.
            if (items != null)
                return items.ToObservableCollection();
            else
                return new ObservableCollection<Tax>();
        }

        public async Task<string> InsertTaxAsync(Tax tax)
        {
            return  await _taxRepository.AddAsync(tax);
        }

        public async Task UpdateTaxAsync(Tax tax)
        {
            await _taxRepository.UpdateAsync(tax);
        }

        public async Task DeleteTaxAsync(Tax tax)
        {
            // The caller's Tax object is changed in place before the update is sent.
            tax.Deleted = (int)Deleted.Yes;
            tax.UpdatedDate = DateTimeHelpers.GetDate(DateTime.UtcNow.ToLocalTime());
            await _taxRepository.UpdateAsync(tax);
        }

        public async Task<int> ImportTaxAsync(IEnumerable<Tax> taxes)
        {
            return await _taxRepository.AddRangeAsync(taxes);
        }
    }
}

/*
 * Serves fiscal bill lookups from the POS order store. Each query goes through IOrderRepository,
 * narrows the orders by IKOF, PIB, TCR code, business unit or date, and turns the matching Order
 * entities into BillDto objects with AutoMapper. GetNextInvNo works out the next invoice number
 * for a TCR and business unit from the orders already stored in that year. It keeps cash and
 * non-cash numbering apart.
 */
using AutoMapper;
using Fiskalizacija;
using Fiskalizacija.Data;
using Fiskalizacija.Models;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure.Repository.Impl;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository.FiscalImpl
{
    public class BillRepostitory : IBillRepostitory
    {
        private readonly IOrderRepository _orderRepository;

        /// <summary>
        /// Without a repository or mapper it opens the local database and builds the app's mapping.
        /// </summary>
        public BillRepostitory(IOrderRepository orderRepository, IMapper mapper = null)
        {
            _orderRepository = orderRepository ?? new OrderRepository(new DbContext());
            // When no mapper is injected, it is built from AutomapperProfilePos, and every Map
            // call below uses that configuration to turn Order entities into BillDto.
            Mapper = mapper ?? new MapperConfiguration(cfg => cfg.AddProfile(new Automap.AutomapperProfilePos())).CreateMapper();
        }
        public IMapper Mapper { get; }
        public Task Create(BillDto bill)
        {

            return Task.FromResult(true);

        }

        public Task CreateError(BillDto bill)
        {
            return Task.FromResult(true);
        }

        public void CreateTableFiscalLog()
        {
            throw new System.NotImplementedException();
        }

        public BillDto GetBill(string ikof)
        {
            // Synchronous counterpart of GetBillAsync: it blocks on the task's Result and takes
            // the first order with the IKOF, or null when none matches, which then goes to the
            // mapper.
            var order = _orderRepository.GetTableWithAllChildrenAsync(x => x.Ikof == ikof).Result.FirstOrDefault();

            return Mapper.Map<BillDto>(order);
        }

        public async Task<BillDto> GetBillAsync(string ikof)
        {
            var order = (await _orderRepository.GetTableWithAllChildrenAsync(x => x.Ikof == ikof)).FirstOrDefault();
            return Mapper.Map<BillDto>(order);
        }

        public async Task<IEnumerable<BillDto>> GetBills(string pib, string tcrCode, int year)
        {
            // Only PIB and TCR code go into the repository query; the year test on OrderDateValue
            // runs in memory over every order that query returns.
            var orders = (await _orderRepository.GetAsync(x => x.Pib == pib && x.TcrCode == tcrCode)).Where(x => x.OrderDateValue.Year == year);
            return Mapper.Map<IEnumerable<BillDto>>(orders);
        }

        public async Task<IEnumerable<BillDto>> GetBillsForDay(string pib, string tcrCode, System.DateTime datum)
        {
            // Year, month and day are compared one by one, so the time of day in either value has
            // no effect on the match.
            var orders = (await _orderRepository.GetAsync(x => x.Pib == pib && x.TcrCode == tcrCode))
                                                .Where(x => x.OrderDateValue.Year == datum.Year
                                                && x.OrderDateValue.Month == datum.Month
                                                && x.OrderDateValue.Day == datum.Day);

            return Mapper.Map<IEnumerable<BillDto>>(orders);
        }

        public async Task<IEnumerable<BillDto>> GetBillsForMonth(string pib, string tcrCode, int year, int month)
        {
            var orders = (await _orderRepository.GetAsync(x => x.Pib == pib && x.TcrCode == tcrCode))
                                                .Where(x => x.OrderDateValue.Year == year && x.OrderDateValue.Month == month);

            return Mapper.Map<IEnumerable<BillDto>>(orders);

        }

        /// <summary>
        /// Numbers run per TCR and business unit within the half-open range from the first day of
        /// the year to the first day of the next. Cash bills are counted on Broj and the rest on
        /// BrojNoCash.
        /// </summary>
        public async Task<int> GetNextInvNo(bool cash, string tcrCode, string businessUnitCode, int year)
        {
            // Returns 1 when the repository holds no orders for this TCR and business unit in that
            // year, so numbering restarts every year.
            var pocetak = DateTimeHelpers.GetDate(new System.DateTime(year, 1, 1));
            var kraj = DateTimeHelpers.GetDate(new System.DateTime(year + 1, 1, 1));
            // The count ignores Cash, so a year with no orders of either kind short-circuits to 1
            // for both sequences.
            if (await _orderRepository.CountAsync(x => x.TcrCode == tcrCode && x.BusinessUnitCode == businessUnitCode && x.OrderDate >= pocetak && x.OrderDate < kraj) == 0)
            {
                return 1;
            }

            Order order;
            if (cash)
            {
                order = await _orderRepository.GetMax(x => x.TcrCode == tcrCode && x.BusinessUnitCode == businessUnitCode && x.Cash == true && x.OrderDate >= pocetak && x.OrderDate < kraj, o => o.Broj);
            }
            else
            {
                order = await _orderRepository.GetMax(x => x.TcrCode == tcrCode && x.BusinessUnitCode == businessUnitCode && x.Cash == false && x.OrderDate >= pocetak && x.OrderDate < kraj, o => o.BrojNoCash);
            }

            var result = 0;

            // A null from GetMax also starts the sequence at 1. For example, if the highest cash
            // Broj in the year is 17, the next cash number is 18, while BrojNoCash keeps its own
            // count.
            if (order == null)
            {
                result = 1;
            }
            else
            {
                result = cash ? order.Broj + 1 : order.BrojNoCash + 1;
            }

            return result;
        }

        public async Task<IEnumerable<BillDto>> GetOffLineBillsForDay(string pib, string tcrCode, System.DateTime datum)
        {
            // Offline bills are the day's orders whose Jikr is still null; the null test runs in
            // the repository query and the date test in memory.
            var orders = (await _orderRepository.GetAsync(x => x.Pib == pib && x.TcrCode == tcrCode && x.Jikr == null))
                                                .Where(x => x.OrderDateValue.Year == datum.Year
                                                && x.OrderDateValue.Month == datum.Month
                                                && x.OrderDateValue.Day == datum.Day);

            return Mapper.Map<IEnumerable<BillDto>>(orders);
        }

        public async Task<bool> IkofExists(string ikof)
        {
            // Fetches every order with the IKOF and only tests whether any came back.
            var orders = await _orderRepository.GetAsync(x => x.Ikof == ikof);
            if (orders.Any())
                return true;
            return false;
        }

        public Task UpdateOffLine(BillDto bill)
        {
            throw new System.NotImplementedException();
        }
    }
}

using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;
using System;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class OrderPaymentRepository : GenericSqliteRepository<OrderPayment>, IOrderPaymentRepository
    {
        /// <summary>
        /// The constructor only starts table creation; because CreateTable is async void, callers
        /// cannot await it or observe its exceptions.
        /// </summary>
        public OrderPaymentRepository(DbContext context) : base(context)
        {
            CreateTable();
        }

        async void CreateTable()
        {
            await _context.Database.CreateTableAsync<Entity.OrderPayment>()
                .ConfigureAwait(false);
        }
    }
}

using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository.Base;
using System;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository.Impl
{
    public class OrderPaymentRepository : GenericSqliteRepository<OrderPayment>, IOrderPaymentRepository
    {
        /// <summary>
        /// DbContext has created the table already; CreateTable repeats it before the first query.
        /// </summary>
        public OrderPaymentRepository(DbContext context) : base(context)
        {
            CreateTable();
        }

        void CreateTable()
        {
            _context.connection.CreateTable<Entity.OrderPayment>();
        }
    }
}

/*
 * Saves an order's payments to the order payment table through its repository.
 */
using MiniPOS.Entity;
using MiniPOS.Infrastructure.Repository;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    public class OrderPaymentService : IOrderPaymentService
    {
        private readonly IOrderPaymentRepository _orderPaymentRepository;

        public OrderPaymentService(IOrderPaymentRepository orderPaymentRepository)
        {
            _orderPaymentRepository = orderPaymentRepository;
        }

        public async Task SaveOrderPaymentsAsync(List<OrderPayment> orderPayemants)
        {
            // Each payment is inserted by its own awaited call, in list order. A failing insert
            // stops the loop and leaves the payments before it stored.
            foreach (var orderPayment in orderPayemants)
            {
                await _orderPaymentRepository.AddAsync(orderPayment);
            }
        }
    }
}

/*
 * Declares one awaitable call that saves a list of OrderPayment entries.
 */
using MiniPOS.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IOrderPaymentService
    {
        Task SaveOrderPaymentsAsync(List<OrderPayment> orderPayemants);
    }
}

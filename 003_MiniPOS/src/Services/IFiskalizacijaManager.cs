/*
 * Declares order-level Fiskalizuj, Storno and GetBill operations, each accepting either an Order
 * or a string id, plus deposit fiskalizacija, settings initialization and Ikof generation.
 */
using Fiskalizacija.Models;
using Fiskalizacija.Services;
using MiniPOS.Entity;
using System;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IFiskalizacijaManager
    {
        Task<FiscalBillOutput> FiskalizujAsync(Order order);
        Task<FiscalBillOutput> FiskalizujAsync(string id);
        Task<Deposit> FiskalizujDepozitAsync(DataModel.DTO.Apis.DepositDto depositDto);

        Task<BillDto> GetBill(string id);
        Task<BillDto> GetBill(Order order);

        Task<Order> StornoAsync(string id);
        Task<Order> StornoAsync(Order order);

        void InitSettings(DataModel.StoreSettings storeSettings);

        /// <summary>
        /// The result is an unnamed tuple of three strings, so callers depend on the order of its
        /// items.
        /// </summary>
        Task<(string, string, string)> GenerateIkofAsync(DateTime issueDateTime, string invNum, decimal total);
    }
}

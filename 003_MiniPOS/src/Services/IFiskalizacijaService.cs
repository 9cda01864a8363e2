/*
 * Declares the lower-level calls that take a BillDto or a DepositDto and return fiscal, cancel or
 * deposit responses, plus GenerateIkof built from pib, tcrCode, time, invNum and total.
 */
using Fiskalizacija.Models;
using Fiskalizacija.Services;
using System;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public interface IFiskalizacijaService
    {
        Task<FiscalBillOutput> Fiskalizuj(BillDto order);
        Task<CancelBillOutput> Storno(BillDto order);
        Task<DataModel.DTO.Apis.FiskalizacijaDepozitResponse> FiskalizujDepozit(DataModel.DTO.Apis.DepositDto deposit);
        Task<string> GenerateIkof(string pib, string tcrCode, DateTime issueDateTime, string invNum, decimal total);
    }
}

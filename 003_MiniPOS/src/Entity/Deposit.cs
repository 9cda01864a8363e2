/*
 * Local cash deposit record that BindData fills from a DepositDto. Fields are copied one to one
 * except for two that are renamed, and the DbContext argument is ignored.
 */
using DataModel.DTO.Apis;
using DataModel.Enums;
using MiniPOS.Entity.Base;
using MiniPOS.Infrastructure;
using MiniPOS.Models;
using System;
using System.Threading.Tasks;

namespace MiniPOS.Entity
{
    public class Deposit : BaseModel, ISyncTable<DepositDto>
    {
        public DateTime ChangeDateTime { get; set; }
        public CashDepositOperationType Operation { get; set; }
        public decimal CashAmt { get; set; }
        public string TCRCode { get; set; }
        public string Pib { get; set; }
        public string Description { get; set; }
        public Task BindData(DepositDto apiDto, DbContext dbContext)
        {
            Id = apiDto.Id;
            ChangeDateTime = apiDto.ChangeDateTime;
            Operation = apiDto.Operation;
            // The DTO's Amount is stored under the name CashAmt.
            CashAmt = apiDto.Amount;
            TCRCode = apiDto.TCRCode;
            Pib = apiDto.Pib;
            // The local Description comes from the DTO's FCDC field.
            Description = apiDto.FCDC;          
            return Task.FromResult(1);
        }
    }
}

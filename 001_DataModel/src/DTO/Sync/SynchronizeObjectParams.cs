/*
 * Sync filter with an optional date, Pib, business unit code and tenant id. SyncDate may be null.
 */
using System;

namespace DataModel.DTO.Sync
{
    public class SynchronizeObjectParams
    {
        public DateTime? SyncDate { get; set; }
        public string Pib { get; set; }
        public string BussinesUnitCode { get; set; }
        public string TenantId { get; set; }
    }
}

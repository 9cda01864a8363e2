/*
 * Contract for entities that record an id, who created and last updated them and when, plus a
 * soft-delete flag.
 */
using System;

namespace DataModel.Interafaces
{
    public interface IAuditableEntity
    {
        public string Id { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public bool IsDeleted { get; set; }

    }
}

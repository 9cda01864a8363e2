/*
 * Base record with a string id, creator and updater names, creation and update times, and an
 * IsDeleted flag; it implements IAuditableEntity.
 */
using DataModel.Interafaces;
using System;

namespace DataModel
{
    public class AuditableEntity : IAuditableEntity
    {
        public string Id { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime UpdatedDate { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsDeleted { get; set; }
    }
}

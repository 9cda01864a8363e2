/*
 * Base row type for SQLite tables: a string primary key, creator and updater with times stored as
 * millisecond counts since 1970, and an integer delete flag. Ignore keeps the derived DateTime
 * views out of the columns.
 */
using SQLite;
using System;

namespace DataModel.Base
{
    public class BaseModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string CreatedBy { get; set; }
        public long? CreatedDate { get; set; }
        [Ignore]
        public DateTime CreatedDateValue
        {
            get
            {
                // A null time reads as DateTime.MinValue; a stored 86400000 gives one day past the
                // epoch.
                if (!CreatedDate.HasValue) return default(DateTime);
                DateTime epoch = new DateTime(1970, 1, 1);
                return epoch.AddMilliseconds(CreatedDate.Value);
            }
        }

        public string UpdatedBy { get; set; }
        public long? UpdatedDate { get; set; }
        [Ignore]
        public DateTime UpdatedDateValue
        {
            get
            {
                if (!UpdatedDate.HasValue) return default(DateTime);
                DateTime epoch = new DateTime(1970, 1, 1);
                return epoch.AddMilliseconds(UpdatedDate.Value);
            }
        }

        public int Deleted { get; set; }

        /// <summary>
        /// Only the value 1 counts as deleted; 2 or -1 read as not deleted.
        /// </summary>
        public bool IsDeleted { get { return Deleted == 1; } }
    }
}

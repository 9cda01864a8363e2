/*
 * Common base for the stored entities: a string primary key, creator and updater stamps,
 * timestamps, and a soft-delete flag with computed views.
 */
using MiniPOS.Helpers;
using System;

namespace MiniPOS.Entity.Base
{
    public class BaseModel
    {
        [SQLite.PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Initializers run on every construction, so a new instance takes the current user's id,
        /// or null when no user is set.
        /// </summary>
        public string CreatedBy { get; set; } = GlobalSettings.User?.Id;

        public long? CreatedDate { get; set; } = DateTimeHelpers.GetDate();

        public string UpdatedBy { get; set; } = GlobalSettings.User?.Id;

        public long? UpdatedDate { get; set; } = DateTimeHelpers.GetDate();

        public int Deleted { get; set; }

        /// <summary>
        /// Reads the stored value as milliseconds since 1970-01-01, e.g. 86400000 gives 1970-01-02;
        /// null gives DateTime's default.
        /// </summary>
        [SQLite.Ignore]
        public DateTime CreatedDateValue => CreatedDate == null ? new DateTime() : new DateTime(1970, 1, 1).AddMilliseconds(CreatedDate.Value);

        [SQLite.Ignore]
        public DateTime UpdatedDateValue => UpdatedDate == null ? new DateTime() : new DateTime(1970, 1, 1).AddMilliseconds(UpdatedDate.Value);

        [SQLite.Ignore]
        public bool IsDeleted => Deleted == (int)Helpers.Deleted.Yes;
    }
}

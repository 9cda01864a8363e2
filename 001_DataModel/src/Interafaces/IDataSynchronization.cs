/*
 * Exposes only a deletion flag and the last-update time, both read-only.
 */
using System;

namespace DataModel.Interafaces
{
    public interface IDataSynchronization
    {
        bool IsDeleted { get; }
        DateTime UpdatedDate { get; }
    }
}

/*
 * Customer changes for a sync: records to update and ids removed. Both lists start empty, and
 * HasData is true if either has an item.
 */
using DataModel.DTO.Apis;
using System.Collections.Generic;
using System.Linq;

namespace DataModel
{
    public class SynchronizeCustomer
    {
        public List<CustomerDto> ObjectsToBeUpdated { get; set; } = new List<CustomerDto>();
        public List<string> RemovedIds { get; set; } = new List<string>();
        public bool HasData => ObjectsToBeUpdated.Any()
                                || RemovedIds.Any();
    }
}

/*
 * Category changes for a sync: records to update and ids removed. Both lists start empty, and
 * HasData is true if either has an item.
 */
using DataModel.DTO.Apis;
using System.Collections.Generic;
using System.Linq;

namespace DataModel
{
    public class SynchronizeCategory
    {
        public List<CategoryDto> ObjectsToBeUpdated { get; set; } = new List<CategoryDto>();
        public List<string> RemovedIds { get; set; } = new List<string>();
        public bool HasData => ObjectsToBeUpdated.Any()
                                || RemovedIds.Any();
    }
}

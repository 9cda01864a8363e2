/*
 * Carries only orders to add. The list starts empty, and HasData is true once it has an item.
 */
using DataModel.DTO.Apis;
using System.Collections.Generic;
using System.Linq;

namespace DataModel
{
    public class SynchronizeOrder
    {
        public List<OrderDto> ObjectsToBeAdded { get; set; } = new List<OrderDto>();
        public bool HasData => ObjectsToBeAdded.Any();

    }
}

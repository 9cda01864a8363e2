/*
 * Carries only purchase orders to add. The list starts empty, and HasData is true once it has an
 * item.
 */
using DataModel.DTO.Apis;
using System.Collections.Generic;
using System.Linq;

namespace DataModel
{
    public class SynchronizePurchaseOrder
    {
        public List<PurchaseOrderDto> ObjectsToBeAdded { get; set; } = new List<PurchaseOrderDto>();
        public bool HasData => ObjectsToBeAdded.Any();

    }
}

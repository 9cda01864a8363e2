/*
 * Holds the same operator fields as OperaterDto but no audit fields, only a string Id.
 */
using DataModel.Enums;

namespace DataModel.DTO.Apis
{
    public class OperaterSyncDto
    {
        public string Id { get; set; }
        public string OperaterCode { get; set; }
        public string Name { get; set; }
        public string InternalCode { get; set; }
        public string Password { get; set; }
        public bool? Demo { get; set; }
    }
}

/*
 * Pairs a string id with a byte array. The constructor stores the array reference and does not
 * copy it.
 */
namespace DataModel.DTO
{
    public class DownloadItem
    {
        public DownloadItem(string id, byte[] data)
        {
            Id = id;
            Data = data;
        }

        public byte[] Data { get; set; }
        public string Id { get; set; }
    }
}

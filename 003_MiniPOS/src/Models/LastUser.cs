/*
 * Holds a user name and pass, each starting from a preset default string.
 */
namespace MiniPOS.Models
{
    public class LastUser
    {
        public string Name { get; set; } = "kasir1";
        public string Pass { get; set; } = "<password>";
    }
}

/*
 * Holds only a language code, with no other data or behaviour.
 */
namespace MiniPOS.Models
{
    public class Language
    {
        public string Code { get; set; }
    }
}

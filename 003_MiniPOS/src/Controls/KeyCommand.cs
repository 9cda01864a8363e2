/*
 * Lists commands a key can raise: search, clear code, show all.
 */
namespace MiniPOS.Controls
{
    public enum KeyCommand
    {
        Search,
        ClearCode,
        ShowAll
    }
}

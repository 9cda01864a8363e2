namespace MiniPOS.Models
{
    /// <summary>
    /// Base of the models read from the server's API.
    /// </summary>
    public class BaseApiModel
    {
    }
}

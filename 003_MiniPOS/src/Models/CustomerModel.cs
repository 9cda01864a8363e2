/*
 * API model for customers; it adds nothing to BaseApiModel.
 */
namespace MiniPOS.Models
{
    public class CustomerModel : BaseApiModel
    {
    }
}

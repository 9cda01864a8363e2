/*
 * API model for products; it adds nothing to BaseApiModel.
 */
namespace MiniPOS.Models
{
    public class ProductModel : BaseApiModel
    {
    }
}

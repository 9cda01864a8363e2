/*
 * API model for categories; it adds nothing to BaseApiModel.
 */
namespace MiniPOS.Models
{
    public class CategoryModel : BaseApiModel
    {
    }
}

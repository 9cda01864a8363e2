/*
 * Two models built on BaseModel: one adds a user name, the other adds nothing.
 */
using DataModel.Base;

namespace DataModel
{
    public class UserProfile : BaseModel
    {
        public string UserName { get; set; }
    }

    public class UnitConverter : BaseModel
    {
    }
}

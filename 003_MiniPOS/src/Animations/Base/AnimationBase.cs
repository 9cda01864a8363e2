using System.Threading.Tasks;
using Xamarin.Forms;

namespace MiniPOS.Animations.Base
{
    /// <summary>
    /// An animation that a trigger can start with Begin.
    /// </summary>
    public abstract class AnimationBase : BindableObject
    {
        public abstract Task Begin();
    }
}

using MiniPOS.Animations.Base;
using Xamarin.Forms;

namespace MiniPOS.Triggers {
  /// <summary>
  /// A trigger action that awaits the assigned animation when the trigger fires and does nothing
  /// when none is set.
  /// </summary>
  public class BeginAnimation : TriggerAction<VisualElement> {
    public AnimationBase Animation { get; set; }

    protected override async void Invoke(VisualElement sender) {
      if (Animation != null) {
        await Animation.Begin();
      }
    }
  }
}

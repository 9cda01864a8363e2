// Stands in for the Android renderers of FormsPinView and PanCardView (CardsView): nothing of them is drawn on the text screen.
namespace FormsPinView.Droid
{
    public static class PinItemViewRenderer
    {
        public static void Init()
        {
        }
    }
}

namespace PanCardView.Droid
{
    public static class CardsViewRenderer
    {
        public static void Preserve()
        {
        }
    }
}

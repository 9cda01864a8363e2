// Stands in for Rg.Plugins.Popup: popup pages kept on a stack above the app's pages, which the screen shows on top.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Empty in this stub. The library's Init prepares its platform rendering.
        /// </summary>
        public static void Init(object context)
        {
        }

        /// <summary>
        /// With a popup open the back press belongs to it (true): the top popup is removed on the main thread
        /// unless it handles the press itself; else the handler runs.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var navigation = Services.PopupNavigation.Instance;
            if (navigation.PopupStack.Count > 0)
            {
                var lastPage = navigation.PopupStack[navigation.PopupStack.Count - 1];
                if (!lastPage.SendBackButtonPressed())
                    Device.BeginInvokeOnMainThread(async () => await navigation.RemovePageAsync(lastPage));
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupAnimation
    {
    }

    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// These classes only hold settings here and no animation ever runs, unlike the library, which
    /// plays them on push and pop.
    /// </summary>
    public abstract class BaseAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
    }

    public class FadeAnimation : BaseAnimation
    {
        public bool HasBackgroundAnimation { get; set; } = true;
    }

    public class MoveAnimation : FadeAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
    }

    public class ScaleAnimation : MoveAnimation
    {
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
    }
}

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// Only the Animation property is kept here. The library's page also has settings such as
    /// CloseWhenBackgroundIsClicked and HasSystemPadding.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage), new Animations.ScaleAnimation());
        public IPopupAnimation Animation { get => (IPopupAnimation)GetValue(AnimationProperty); set => SetValue(AnimationProperty, value); }

        /// <summary>
        /// Not handled: the back press closes the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _popupStack;

        /// <summary>
        /// The animate argument is ignored and nothing is drawn: the page only joins the list and
        /// gets its appearing event, whereas the library shows it above the app.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (_popupStack.Contains(page))
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            var parent = Application.Current;
            if (parent != null)
                page.Parent = parent;
            _popupStack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
                throw new IndexOutOfRangeException("There is not page in PopupStack");
            return RemovePageAsync(_popupStack[_popupStack.Count - 1], animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
                throw new IndexOutOfRangeException("There is not page in PopupStack");
            while (_popupStack.Count > 0)
                await RemovePageAsync(_popupStack[_popupStack.Count - 1], animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            if (!_popupStack.Remove(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }

    public static class PopupNavigation
    {
        static IPopupNavigation _instance;

        public static IPopupNavigation Instance => _instance ?? (_instance = new PopupNavigationImpl());
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return Services.PopupNavigation.Instance.PushAsync(page, animate);
        }
    }
}

/*
 * Full-page busy overlay in which one bindable IsRunning drives both the view's visibility and the
 * inner spinner's animation.
 */
using Xamarin.Forms;

namespace MiniPOS.UserControls
{
    /// <summary>
    /// A busy overlay over the whole page: a spinner shown while IsRunning is true.
    /// </summary>
    public class LoadingIndicator : ContentView
    {
        /// <summary>
        /// The change callback ties visibility to IsRunning, so the overlay disappears whenever the
        /// spinner stops.
        /// </summary>
        public static readonly BindableProperty IsRunningProperty =
            BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(LoadingIndicator), false,
                propertyChanged: (bindable, oldValue, newValue) => ((LoadingIndicator)bindable).IsVisible = (bool)newValue);

        private readonly ActivityIndicator _indicator = new ActivityIndicator
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        public LoadingIndicator()
        {
            // Set by hand because the change callback does not run for the default false value.
            IsVisible = false;
            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Fill;
            // Binding to this control rather than to the BindingContext keeps the spinner
            // following IsRunning.
            _indicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsRunning), source: this));
            Content = _indicator;
        }

        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }
    }
}

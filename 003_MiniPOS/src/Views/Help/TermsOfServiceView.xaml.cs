/*
 * Code-behind for a XAML-compiled terms-of-service page whose Context gives typed access to its
 * binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MiniPOS.ViewModels.Help;

namespace MiniPOS.Views.Help
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsOfServiceView : ContentPage
    {
        public TermsOfServiceView ()
		{
            InitializeComponent ();
		}

        /// <summary>
        /// Returns null while BindingContext is unset and throws InvalidCastException if it holds
        /// another type.
        /// </summary>
        public TermsOfServiceViewModel Context => (TermsOfServiceViewModel)BindingContext;
    }
}

/*
 * Code-behind for a compiled XAML page that exposes its binding context typed as the privacy
 * policies view model.
 */
using MiniPOS.ViewModels.Help;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Help
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPoliciesView : ContentPage
    {
        public PrivacyPoliciesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts on every read: gives null when no context is set, and throws if it holds another
        /// type.
        /// </summary>
        public PrivacyPoliciesViewModel Context => (PrivacyPoliciesViewModel)BindingContext;
    }
}

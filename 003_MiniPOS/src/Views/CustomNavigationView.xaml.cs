/*
 * Navigation page built from XAML compiled at build time, which can start empty or with a given
 * root page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavigationView : NavigationPage
    {
        public CustomNavigationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base constructor sets the root page before the XAML is loaded.
        /// </summary>
        public CustomNavigationView(Page root) : base(root)
        {
            InitializeComponent();
        }
    }
}

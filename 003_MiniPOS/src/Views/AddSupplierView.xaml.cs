using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    public partial class AddSupplierView : ContentPage
    {
        public AddSupplierView()
        {
            InitializeComponent();
        }

        [System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::MiniPOS.Views.AddSupplierView));
            addSupplierView = this.FindByName<ContentPage>("addSupplierView");
        }
    }
}

#pragma warning disable 1591

namespace MiniPOS.Views.Help {
    using Syncfusion.XForms.ComboBox;
    using Syncfusion.XForms.TabView;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\Help\\HelpView.xaml")]
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class HelpView : Xamarin.Forms.ContentPage {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Syncfusion.XForms.TabView.SfTabView tabView;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Grid AllContactsGrid;
        
        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(HelpView));
            tabView = this.FindByName<Syncfusion.XForms.TabView.SfTabView>("tabView");
            AllContactsGrid = this.FindByName<Grid>("AllContactsGrid");
        }
    }
}

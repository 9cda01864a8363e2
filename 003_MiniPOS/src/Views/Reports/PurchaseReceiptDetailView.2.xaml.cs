using MiniPOS.ViewModels;
using MiniPOS.ViewModels.Base;
using MiniPOS.ViewModels.Reports;
using Syncfusion.ListView.XForms;
using DataModel.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReceiptDetailView : ContentPage
    {
        /// <summary>
        /// No BindingContext is set here; AutoWireViewModel in the XAML attaches the view model.
        /// </summary>
        public PurchaseReceiptDetailView()
        {
            // Must run first: it builds the XAML tree that bindings and named elements rely on.
            InitializeComponent();
        }
    }
}

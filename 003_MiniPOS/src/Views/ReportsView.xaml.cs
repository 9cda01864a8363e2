using MiniPOS.UserControls;
using MiniPOS.ViewModels;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsView : ContentPage
    {
        public ReportsView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {

            }

            var list = new List<string>()
            {
                Resources.Texts.AppResources.BySale,
                Resources.Texts.AppResources.ByQuantity
            };

            this.segment.Children = list;
            // Revenue ranking is the preselected option.
            this.segment.ItemSelected = Resources.Texts.AppResources.BySale;
        }
        private async void Handle_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Compares against the localized label, so the options must use these same resource
            // strings; anything other than BySale loads by quantity.
            if (e.SelectedItem.ToString() == Resources.Texts.AppResources.BySale)
            {
                await Context.LoadTop10ProductByRevenueAsync();
            }
            else
            {
                await Context.LoadTop10ProductByQuantityAsync();
            }
        }

        /// <summary>
        /// BindingContext must be a ReportsViewModel before the screen appears or a selection
        /// fires.
        /// </summary>
        public ReportsViewModel Context => (ReportsViewModel)BindingContext;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Context.InitializeAsync(null);
        }
    }
}

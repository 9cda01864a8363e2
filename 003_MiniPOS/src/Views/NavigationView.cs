using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace MiniPOS.Views
{
	[XamlFilePath("Views\\NavigationView.xaml")]
	public class NavigationView : MasterDetailPage
	{
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::MiniPOS.Views.MasterView RootPage;

		public List<MiniPOS.Views.MenuItems.MainMenuItem> menuList { get; set; }

		private MiniPOS.ViewModels.NavigationViewModel _context => (MiniPOS.ViewModels.NavigationViewModel)BindingContext;

		public NavigationView()
		{
			InitializeComponent();
			Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(MainView)));
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			await _context.CheckLogin();
		}

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(NavigationView));
			RootPage = this.FindByName<global::MiniPOS.Views.MasterView>("RootPage");
		}
	}
}

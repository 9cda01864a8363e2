using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace MiniPOS.Views
{
	[XamlFilePath("Views\\MasterView.xaml")]
	public class MasterView : ContentPage
	{
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Syncfusion.ListView.XForms.SfListView navigationDrawerList;

		public List<MiniPOS.Views.MenuItems.MainMenuItem> menuList { get; set; }

		protected Page CurrentDetail
		{
			get
			{
				return (Xamarin.Forms.Application.Current.MainPage as NavigationView).Detail;
			}
		}

		public MasterView()
		{
			InitializeComponent();
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
			menuList = new List<MiniPOS.Views.MenuItems.MainMenuItem>();
			menuList.Add(new MiniPOS.Views.MenuItems.MainMenuItem
			{
				Title = MiniPOS.Resources.Texts.AppResources.MainViewPageTitle,
				Icon = "sale.png",
				TargetType = typeof(MainView),
				Enabled = true
			});
			menuList.Add(new MiniPOS.Views.MenuItems.MainMenuItem
			{
				Title = MiniPOS.Resources.Texts.AppResources.ManagementsTitle,
				Icon = "file.png",
				TargetType = typeof(ManagementView),
				Enabled = true
			});
			menuList.Add(new MiniPOS.Views.MenuItems.MainMenuItem
			{
				Title = MiniPOS.Resources.Texts.AppResources.InventoryTitle,
				Icon = "warehouse_black.png",
				TargetType = typeof(InventoryView),
				Enabled = true
			});
			menuList.Add(new MiniPOS.Views.MenuItems.MainMenuItem
			{
				Title = MiniPOS.Resources.Texts.AppResources.ReportsTitle,
				Icon = "invoice.png",
				TargetType = typeof(ReportsView),
				Enabled = true
			});
			menuList.Add(new MiniPOS.Views.MenuItems.MainMenuItem
			{
				Title = MiniPOS.Resources.Texts.AppResources.SettingsTitle,
				Icon = "settings.png",
				TargetType = typeof(SettingView),
				Enabled = true
			});
			menuList.Add(new MiniPOS.Views.MenuItems.MainMenuItem
			{
				Title = MiniPOS.Resources.Texts.AppResources.HelpTitle,
				Icon = "question.png",
				TargetType = typeof(MiniPOS.Views.Help.HelpView),
				Enabled = true
			});
			menuList.Add(new MiniPOS.Views.MenuItems.MainMenuItem
			{
				Title = MiniPOS.Resources.Texts.AppResources.SyncData,
				Icon = "check_update_icon.png",
				TargetType = typeof(SyncView),
				Enabled = true
			});
			menuList.Add(new MiniPOS.Views.MenuItems.MainMenuItem
			{
				Title = MiniPOS.Resources.Texts.AppResources.LogoutTitle,
				Icon = "log_out.png",
				TargetType = typeof(LoginView),
				Enabled = true
			});
			navigationDrawerList.ItemsSource = menuList;
			navigationDrawerList.SelectedItem = menuList.FirstOrDefault();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			Task.Run(async delegate
			{
				await Context.LoadSetting();
				try
				{
					if (GlobalSettings.User != null)
					{
						bool? isAdmin = GlobalSettings.User.Roles?.Contains("admin");
						bool? isManager = GlobalSettings.User.Roles?.Contains("menadzer");
						if (isAdmin == true || isManager == true)
						{
							MiniPOS.Views.MenuItems.MainMenuItem settingsItem = menuList.FirstOrDefault(x => x.Title == MiniPOS.Resources.Texts.AppResources.SettingsTitle);
							if (settingsItem != null)
							{
								settingsItem.Enabled = true;
							}
						}
						else
						{
							MiniPOS.Views.MenuItems.MainMenuItem settingsItem = menuList.FirstOrDefault(x => x.Title == MiniPOS.Resources.Texts.AppResources.SettingsTitle);
							if (settingsItem != null)
							{
								settingsItem.Enabled = false;
							}
						}
					}
				}
				catch (Exception)
				{
				}
			});
			MessagingCenter.Subscribe<string>(this, "StoreLogoChanged", async delegate
			{
				await Context.LoadSetting();
			});
		}

		public MiniPOS.ViewModels.MasterViewModel Context => (MiniPOS.ViewModels.MasterViewModel)BindingContext;

		private async void Handle_SelectionChanged(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
		{
			if (!e.AddedItems.Any())
			{
				return;
			}
			MiniPOS.Views.MenuItems.MainMenuItem mainMenuItem = (MiniPOS.Views.MenuItems.MainMenuItem)e.AddedItems[0];
			if (mainMenuItem.TargetType == typeof(LoginView))
			{
				await Context.Logout();
				return;
			}
			NavigationPage navigationPage = new NavigationPage((Page)Activator.CreateInstance(mainMenuItem.TargetType));
			(Xamarin.Forms.Application.Current.MainPage as NavigationView).Detail = navigationPage;
			if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
			{
				(Xamarin.Forms.Application.Current.MainPage as NavigationView).IsPresented = false;
			}
		}

		private void OnGotoStoreSettingTapped(object sender, EventArgs args)
		{
			NavigationPage navigationPage = new NavigationPage((Page)Activator.CreateInstance(typeof(StoreSettingView)));
			(Xamarin.Forms.Application.Current.MainPage as NavigationView).Detail = navigationPage;
			if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
			{
				(Xamarin.Forms.Application.Current.MainPage as NavigationView).IsPresented = false;
			}
		}

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(MasterView));
			navigationDrawerList = this.FindByName<global::Syncfusion.ListView.XForms.SfListView>("navigationDrawerList");
		}
	}
}

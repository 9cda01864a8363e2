/*
 * Xamarin.Forms page that reloads its view model's data each time it appears, and on a tap imports
 * data from Excel and shows the resulting status in an alert. The view model is taken from
 * BindingContext, which must be set before either happens.
 */
using DataModel.Enums;
using MiniPOS.Resources.Texts;
using MiniPOS.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManageDatabaseView : ContentPage
	{
		/// <summary>
		/// Returns null when BindingContext is null; a context of another type throws on the cast.
		/// </summary>
		public ManageDatabaseViewModel Context => (ManageDatabaseViewModel)BindingContext;
		public ManageDatabaseView()
		{
			InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// LoadData runs on a thread-pool thread and is not awaited, so OnAppearing returns at
			// once.
			Task.Run(async () =>
			{
				await Context.LoadData();
			});
			
		}

		async void Handle_Tapped(object sender, System.EventArgs e)
		{
			ImportStatus status = await Context.ImportDataFromExcelAsync();

			var title = AppResources.Warning;
			string message = string.Empty;
			switch (status)
			{
				case ImportStatus.FileError:
					message = AppResources.ExcelError;
					break;
				case ImportStatus.InValidFile:
					message = AppResources.InvalidExcelFile;
					break;
				case ImportStatus.ValidationFail:
					message = AppResources.ExcelValidationFail;
					break;
				// Any status other than the three failures above counts as success and gets the
				// LegalInfo title.
				default:
					message = AppResources.ImportSuccess;
					title = AppResources.LegalInfo;
					break;
			}
			await DisplayAlert(title, message, "OK");
		}
	}
}

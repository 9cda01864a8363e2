using MiniPOS.Models;
using MiniPOS.ViewModels;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfNumericUpDown.XForms;
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupAddSaleItemView : PopupPage
    {
		public bool IsCancel { get; set; }
		public ProductInSaleOrder PopupResult { get; set; }
		/// <summary>
		/// Null when the binding context is another type, and then the handlers below throw.
		/// </summary>
		public PopupAddSaleItemViewModel Context => BindingContext as PopupAddSaleItemViewModel;

		//Task to signalize the callback
		//When user clicks on OK or Cancel the callback will finish
		public Task<ProductInSaleOrder> PageClosedTask => PageClosedTaskCompletionSource.Task;
		public TaskCompletionSource<ProductInSaleOrder> PageClosedTaskCompletionSource { get; set; }
		public EventHandler CloseButtonEventHandler { get; set; }

		public PopupAddSaleItemView()
		{
			InitializeComponent();
			PageClosedTaskCompletionSource = new TaskCompletionSource<ProductInSaleOrder>();
		}

		protected override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		private void Cancel_Clicked(object sender, EventArgs eventArgs)
		{
			// The same close handler serves both buttons, so this flag is how the handler tells a
			// cancel from a confirm.
			IsCancel = true;
			CloseButtonEventHandler?.Invoke(this, eventArgs);
		}

		private void Ok_Clicked(object sender, EventArgs eventArgs)
		{
			IsCancel = false;
			// Focus is dropped from both inputs before the result is read, so values still being
			// typed are applied first.
			QuantityNumericUpDown.Unfocus();
			NumericTextBoxPrice.Unfocus();
            // The result is the same item object the view model holds.
            PopupResult = Context.ProductInSaleOrder;
			CloseButtonEventHandler?.Invoke(this, eventArgs);
		}

		private async void Handle_ValueChanged(object sender, ValueEventArgs e)
		{
            // Convert.ToInt32 rounds a fractional value to the nearest even integer.
            int newValue = Convert.ToInt32(e.Value);
			bool result = await Context.IsQuantityValid(newValue);
			if (result == false)
			{
				// An invalid quantity puts the previous value back and gives no vibration.
				QuantityNumericUpDown.Value = (int)e.OldValue;
				return;
			}

			Plugin.Vibrate.CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(100));
		}
	}
}

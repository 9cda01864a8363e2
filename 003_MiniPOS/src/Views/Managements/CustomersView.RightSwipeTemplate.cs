/*
 * Builds in code the right-swipe area for a customer list row: two equal star columns, a green
 * edit cell on the left and a red delete cell on the right, each with a centered 28x28 icon. A tap
 * on either cell runs a command taken from the BindingContext of the element named
 * "customerListView", with the row's own binding context as the parameter. parentValues must be
 * filled before LoadDataTemplate runs, because FindReference searches it to resolve that name.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MiniPOS.Views.Managements
{
	public partial class CustomersView : ContentPage
	{
		private sealed class RightSwipeTemplateFactory
		{
			/// <summary>
			/// Searched in order by FindReference, and the first name scope that knows the name
			/// wins.
			/// </summary>
			internal object[] parentValues;

			internal object LoadDataTemplate()
			{
				var rootGrid = new Grid();
				rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

				// Resolved once and shared by both tap bindings; if the name is not found this
				// throws, so the template fails to build.
				var customerListView = FindReference("customerListView");

				var editGrid = new Grid
				{
					BackgroundColor = new Color(0.19607843458652496, 0.8039215803146362, 0.19607843458652496, 1),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};
				Grid.SetColumn(editGrid, 0);
				var editTap = new TapGestureRecognizer();
				// The path is read from the list view's BindingContext, not from the row's, so the
				// command lives beside the list rather than on each item.
				editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.UpdateCustomerCommand", source: customerListView));
				// "." binds to the cell's current BindingContext, which is the row item the
				// command acts on.
				editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				editGrid.GestureRecognizers.Add(editTap);
				var editIconGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				var editImage = new Image
				{
					BackgroundColor = Color.Transparent,
					HeightRequest = 28d,
					Source = "edit_white.png",
					WidthRequest = 28d
				};
				Grid.SetRow(editImage, 0);
				Grid.SetColumn(editImage, 0);
				editIconGrid.Children.Add(editImage);
				editGrid.Children.Add(editIconGrid);
				rootGrid.Children.Add(editGrid);

				var deleteGrid = new Grid
				{
					BackgroundColor = Color.Red,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};
				Grid.SetColumn(deleteGrid, 1);
				var deleteTap = new TapGestureRecognizer();
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCustomerCommand", source: customerListView));
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				deleteGrid.GestureRecognizers.Add(deleteTap);
				var deleteIconGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				var deleteImage = new Image
				{
					BackgroundColor = Color.Transparent,
					HeightRequest = 28d,
					Source = "Delete.png",
					WidthRequest = 28d
				};
				Grid.SetRow(deleteImage, 0);
				Grid.SetColumn(deleteImage, 0);
				deleteIconGrid.Children.Add(deleteImage);
				deleteGrid.Children.Add(deleteIconGrid);
				rootGrid.Children.Add(deleteGrid);

				return rootGrid;
			}

			/// <summary>
			/// Entries that are not BindableObject, or that have no name scope, are skipped; if no
			/// entry holds the name, an InvalidOperationException is thrown.
			/// </summary>
			private object FindReference(string name)
			{
				foreach (var parent in parentValues)
				{
					if (parent is BindableObject bindable)
					{
						var found = NameScope.GetNameScope(bindable)?.FindByName(name);
						if (found != null)
							return found;
					}
				}
				throw new InvalidOperationException("Can not find the object referenced by `" + name + "`");
			}
		}
	}
}

namespace MiniPOS.Views.Reports {
public partial class DailySaleReportView {
private sealed partial class du {
internal object LoadDataTemplate()
{
var grid = new global::Xamarin.Forms.Grid
{
ColumnDefinitions =
{
new global::Xamarin.Forms.ColumnDefinition {
// Star widths 0.5, 0.15 and 0.35 sum to 1, so the name gets half the row, column 1 stays empty as
// a gap, and the amount takes the rest.
Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("0.5*")
}
,
new global::Xamarin.Forms.ColumnDefinition {
Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("0.15*")
}
,
new global::Xamarin.Forms.ColumnDefinition {
Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("0.35*")
}
}
}
;
global::Xamarin.Forms.Internals.NameScope.SetNameScope (grid, new global::Xamarin.Forms.Internals.NameScope ());
// The row's data context is the named payment list, not the item, so each row binds PaymentName
// and AmountStr against that list object; FindReference returns null if no parent scope holds that
// name.
grid.BindingContext = FindReference ("listViewPayment");

var paymentNameLabel = new global::Xamarin.Forms.Label {
HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand,
};
global::Xamarin.Forms.Grid.SetColumn (paymentNameLabel, 0);
paymentNameLabel.Style = (global::Xamarin.Forms.Style)FindResource ("ListedItemLabelStyle", grid);
paymentNameLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding { Path = "PaymentName" });
grid.Children.Add (paymentNameLabel);

var amountLabel = new global::Xamarin.Forms.Label {
HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand,
};
global::Xamarin.Forms.Grid.SetColumn (amountLabel, 2);
amountLabel.Style = (global::Xamarin.Forms.Style)FindResource ("ListedItemLabelStyle", grid);
amountLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding { Path = "AmountStr" });
grid.Children.Add (amountLabel);

return grid;
}

private object FindReference (string name)
{
// Parents are searched in parentValues order, and the first scope that resolves the name wins.
foreach (var parent in parentValues)
{
if (parent is global::Xamarin.Forms.BindableObject bindable)
{
var scope = global::Xamarin.Forms.Internals.NameScope.GetNameScope (bindable);
var value = scope?.FindByName (name);
if (value != null)
return value;
}
}
return null;
}

/// <summary>
/// Lookup order is the row grid, then each parent in parentValues order, then Application.Current;
/// the first match wins, and null is returned when no level has the key.
/// </summary>
private object FindResource (string key, global::Xamarin.Forms.VisualElement container)
{
if (container.Resources != null && container.Resources.TryGetValue (key, out var containerValue))
return containerValue;
foreach (var parent in parentValues)
{
if (parent is global::Xamarin.Forms.VisualElement element && element.Resources != null && element.Resources.TryGetValue (key, out var value))
return value;
}
var application = global::Xamarin.Forms.Application.Current;
if (application?.Resources != null && application.Resources.TryGetValue (key, out var applicationValue))
return applicationValue;
return null;
}
}
}
}

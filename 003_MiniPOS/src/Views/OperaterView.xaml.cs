/*
 * Code-behind that passes this page's UI events to its OperaterViewModel binding context: combo
 * box selection sets the selected operator, and focus changes on the code entry toggle a flag.
 */
using MiniPOS.Entity;
using MiniPOS.ViewModels;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OperaterView : ContentPage
    {
        /// <summary>
        /// The cast needs BindingContext to be an OperaterViewModel before any handler runs.
        /// </summary>
        public OperaterViewModel Context => (OperaterViewModel)BindingContext;

        public OperaterView()
        {
            InitializeComponent();
        }

        private void SfComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value != null)
            {
                // A null value or empty string clears the selection; any other value is cast to
                // Operater.
                if (!(e.Value is string) || !string.IsNullOrEmpty((string)e.Value))
                    Context.SelectedOperater = (Operater)e.Value;
                else
                    Context.SelectedOperater = null;
            }
            else
                Context.SelectedOperater = null;
        }

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            Context.HasFocusOnCode = false;
        }

        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            Context.HasFocusOnCode = true;
        }
    }
}

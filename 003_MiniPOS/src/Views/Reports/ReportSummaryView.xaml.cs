/*
 * Code-behind for the report summary page: it exposes its binding context as the summary view
 * model and initializes it with a null argument each time the page appears.
 */
using MiniPOS.ViewModels.Reports;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportSummaryView
    {
        public ReportSummaryView()
        {
            InitializeComponent();
        }

        #region CONTEXT
        /// <summary>
        /// The cast throws unless BindingContext is a ReportSummaryViewModel, which must be set
        /// before OnAppearing runs.
        /// </summary>
        public ReportSummaryViewModel Context => (ReportSummaryViewModel)BindingContext;
        #endregion

        #region APP LOGIC
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Context.InitializeAsync(null);
        }
        #endregion
    }
}

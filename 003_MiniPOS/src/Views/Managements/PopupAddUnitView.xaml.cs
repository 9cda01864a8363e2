/*
 * A popup page for adding a unit, which hands its result to callers through a task that it creates
 * when it is built and that only an outside caller completes.
 */
using System;
using System.Threading.Tasks;
using MiniPOS.Entity;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAddUnitView : PopupPage
    {


        public EventHandler CloseButtonEventHandler { get; set; }

        public Unit PopupResult { get; set; }
        public bool IsCancel { get; set; }

        /// <summary>
        /// Yields null when the binding context is unset or is some other type, because of the as
        /// cast.
        /// </summary>
        public ViewModels.Managements.PopupAddUnitViewModel Context => BindingContext as ViewModels.Managements.PopupAddUnitViewModel;





        /// <summary>
        /// Callers await this to get the dialog's outcome. It stays pending until something outside
        /// this class completes the source.
        /// </summary>
        public Task<Unit> PageClosedTask { get { return PageClosedTaskCompletionSource.Task; } }
        /// <summary>
        /// Replacing this source after construction swaps the task that PageClosedTask returns;
        /// anyone already awaiting keeps the old one.
        /// </summary>
        public TaskCompletionSource<Unit> PageClosedTaskCompletionSource { get; set; }
        public PopupAddUnitView()
        {
            InitializeComponent();
            // Without this, reading PageClosedTask would throw a NullReferenceException.
            PageClosedTaskCompletionSource = new TaskCompletionSource<Unit>();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}

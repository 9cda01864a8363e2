/*
 * A popup page for adding a category that exposes its outcome through properties and an awaitable
 * task. Callers can await PageClosedTask, which finishes only when something completes
 * PageClosedTaskCompletionSource.
 */
using MiniPOS.Entity;
using MiniPOS.ViewModels.Managements;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;

using MiniPOS.Resources.Texts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace MiniPOS.Views.Managements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAddCategoryView : PopupPage
    {
        public EventHandler CloseButtonEventHandler { get; set; }
        public Category PopupResult { get; set; }
        public bool IsCancel { get; set; }
        /// <summary>
        /// The as cast yields null when BindingContext is not a PopupAddCategoryViewModel.
        /// </summary>
        public PopupAddCategoryViewModel Context { get { return this.BindingContext as PopupAddCategoryViewModel; } }
        /// <summary>
        /// Reads the current source on each access, so replacing the source through its setter
        /// changes which task later callers receive.
        /// </summary>
        public Task<Category> PageClosedTask { get { return PageClosedTaskCompletionSource.Task; } }
        public TaskCompletionSource<Category> PageClosedTaskCompletionSource { get; set; }

        public PopupAddCategoryView()
        {
            InitializeComponent();
            // Created here so PageClosedTask is never null after construction.
            this.PageClosedTaskCompletionSource = new TaskCompletionSource<Category>();
        }

        #region Protected methods

        /// <summary>
        /// Called when the back button is pressed.
        /// </summary>
        /// <returns>Whether or not the back button press has been handled.</returns>
        protected override bool OnBackButtonPressed()
        {

            // Leaves the back press to PopupPage's default handling.
            return base.OnBackButtonPressed();
        }

        #endregion

    }
}

/*
 * Holds the quantity and price entered in the unit converter popup as bindable properties that
 * raise change notifications when set.
 */
using DataModel;
using MiniPOS.Helpers;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;
using System;
using System.Threading.Tasks;

namespace MiniPOS.ViewModels
{
    public class PopupUpdateItemInUnitConverterViewModel : ViewModelBase
    {
        private readonly IProductService _productService;
        private int _quantity;
        private float _price;
        public PopupUpdateItemInUnitConverterViewModel(IProductService productService)
        {
            _productService = productService;
        }

        public int Quantity
        {
            get { return _quantity; }
            set
            {
                _quantity = value;
                RaisePropertyChanged(() => Quantity);
            }
        }

        public float Price
        {
            get { return _price; }
            set
            {
                _price = value;
                RaisePropertyChanged(() => Price);
            }
        }

        /// <summary>
        /// Ignores the navigation data and completes at once, so Quantity and Price start at 0
        /// until bound input or a caller sets them.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            await Task.FromResult(true);
        }
    }
}

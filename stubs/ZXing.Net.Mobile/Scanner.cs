// Stands in for ZXing.Net.Mobile(.Forms): the camera is the screen's "scan CODE"; the code is drawn as a barcode and read back with ZXing.Net.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    /// <summary>
    /// AutoRotate and DisableAutofocus are stored but never read in this stub, and TryHarder only
    /// adds a decode hint, whereas in the library these options also steer the live camera.
    /// </summary>
    public class MobileBarcodeScanningOptions
    {
        public bool? TryHarder { get; set; }
        public bool? AutoRotate { get; set; }
        public bool DisableAutofocus { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

        public static MobileBarcodeScanningOptions Default => new MobileBarcodeScanningOptions();

        /// <summary>
        /// Draws the code in the first allowed format that can hold it and decodes the picture
        /// under these options, as the camera's frames are decoded.
        /// </summary>
        public Result Read(string code)
        {
            var formats = PossibleFormats != null && PossibleFormats.Count > 0 ? PossibleFormats : null;
            var hints = new Dictionary<DecodeHintType, object>();
            if (formats != null)
                hints[DecodeHintType.POSSIBLE_FORMATS] = formats;
            if (TryHarder == true)
                hints[DecodeHintType.TRY_HARDER] = true;
            var digits = code.All(char.IsDigit);
            var candidates = new List<BarcodeFormat>();
            if (digits && code.Length == 13) candidates.Add(BarcodeFormat.EAN_13);
            if (digits && code.Length == 8) candidates.Add(BarcodeFormat.EAN_8);
            candidates.AddRange(new[] { BarcodeFormat.CODE_128, BarcodeFormat.CODE_39, BarcodeFormat.CODE_93, BarcodeFormat.QR_CODE });
            foreach (var format in candidates.Where(f => formats == null || formats.Contains(f)))
            {
                BitMatrix matrix;
                try
                {
                    var square = format == BarcodeFormat.QR_CODE;
                    var encodeHints = new Dictionary<EncodeHintType, object> { [EncodeHintType.CHARACTER_SET] = "UTF-8" };
                    matrix = new MultiFormatWriter().encode(code, format, square ? 200 : 400, square ? 200 : 120, square ? encodeHints : null);
                }
                catch (Exception ex) when (ex is WriterException || ex is ArgumentException)
                {
                    continue;
                }
                var pixels = new byte[matrix.Width * matrix.Height];
                for (var y = 0; y < matrix.Height; y++)
                    for (var x = 0; x < matrix.Width; x++)
                        pixels[y * matrix.Width + x] = matrix[x, y] ? (byte)0 : (byte)255;
                var source = new RGBLuminanceSource(pixels, matrix.Width, matrix.Height, RGBLuminanceSource.BitmapFormat.Gray8);
                var result = new MultiFormatReader().decode(new BinaryBitmap(new HybridBinarizer(source)), hints);
                if (result != null && result.Text == code)
                    return result;
            }
            return null;
        }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);
        public event ScanResultDelegate OnScanResult;

        public static readonly BindableProperty OptionsProperty = BindableProperty.Create(nameof(Options), typeof(MobileBarcodeScanningOptions), typeof(ZXingScannerView), MobileBarcodeScanningOptions.Default);
        public MobileBarcodeScanningOptions Options { get => (MobileBarcodeScanningOptions)GetValue(OptionsProperty); set => SetValue(OptionsProperty, value); }

        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);
        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }

        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);
        public bool IsAnalyzing { get => (bool)GetValue(IsAnalyzingProperty); set => SetValue(IsAnalyzingProperty, value); }

        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);
        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }

        /// <summary>
        /// Only flips the bindable property here, whereas the library switches the device's camera
        /// light on or off.
        /// </summary>
        public void ToggleTorch() => IsTorchOn = !IsTorchOn;

        internal void Subscribe() => MessagingCenter.Subscribe<object, string>(this, "Screen.Scan", (sender, code) => Scan(code));

        internal void Unsubscribe() => MessagingCenter.Unsubscribe<object, string>(this, "Screen.Scan");

        void Scan(string code)
        {
            if (!IsScanning || !IsAnalyzing || string.IsNullOrEmpty(code))
                return;
            var result = (Options ?? MobileBarcodeScanningOptions.Default).Read(code);
            if (result == null)
            {
                MessagingCenter.Send<object, string>(this, "Screen.Toast", $"No barcode read from \"{code}\"");
                return;
            }
            OnScanResult?.Invoke(result);
        }
    }

    public class ZXingScannerPage : ContentPage
    {
        readonly ZXingScannerView _scannerView;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            // Unlike the library, this stub never wires the overlay's FlashButtonClicked to the
            // torch, so the Flash button leaves IsTorchOn unchanged.
            _scannerView = new ZXingScannerView
            {
                Options = options ?? MobileBarcodeScanningOptions.Default,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingScannerView"
            };
            _scannerView.OnScanResult += result => OnScanResult?.Invoke(result);
            DefaultOverlay = customOverlay ?? new ZXingDefaultOverlay();
            var grid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            grid.Children.Add(_scannerView);
            grid.Children.Add(DefaultOverlay);
            Content = grid;
        }

        public View DefaultOverlay { get; }

        public delegate void ScanResultDelegate(Result result);
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get => _scannerView.IsScanning; set => _scannerView.IsScanning = value; }

        public bool IsAnalyzing { get => _scannerView.IsAnalyzing; set => _scannerView.IsAnalyzing = value; }

        public bool IsTorchOn => _scannerView.IsTorchOn;

        public void ToggleTorch() => _scannerView.ToggleTorch();

        bool _shown;

        void Show()
        {
            if (_shown)
                return;
            _shown = true;
            _scannerView.Subscribe();
            _scannerView.IsScanning = true;
        }

        void Hide()
        {
            if (!_shown)
                return;
            _shown = false;
            _scannerView.IsScanning = false;
            _scannerView.Unsubscribe();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Show();
        }

        protected override void OnDisappearing()
        {
            Hide();
            base.OnDisappearing();
        }

        /// <summary>
        /// Being pushed onto a navigation stack shows the page even where no renderer reports its appearing.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
                Show();
            else
                Hide();
        }
    }

    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty TopTextProperty = BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);
        public string TopText { get => (string)GetValue(TopTextProperty); set => SetValue(TopTextProperty, value); }

        public static readonly BindableProperty BottomTextProperty = BindableProperty.Create(nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);
        public string BottomText { get => (string)GetValue(BottomTextProperty); set => SetValue(BottomTextProperty, value); }

        public static readonly BindableProperty ShowFlashButtonProperty = BindableProperty.Create(nameof(ShowFlashButton), typeof(bool), typeof(ZXingDefaultOverlay), false);
        public bool ShowFlashButton { get => (bool)GetValue(ShowFlashButtonProperty); set => SetValue(ShowFlashButtonProperty, value); }

        public delegate void FlashButtonClickedDelegate(Button sender, EventArgs e);
        public event FlashButtonClickedDelegate FlashButtonClicked;

        public ZXingDefaultOverlay()
        {
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var topText = new Label { HorizontalTextAlignment = TextAlignment.Center, AutomationId = "zxingDefaultOverlay_TopTextLabel" };
            topText.SetBinding(Label.TextProperty, new Binding(nameof(TopText), source: this));
            Children.Add(topText, 0, 0);

            var bottomText = new Label { HorizontalTextAlignment = TextAlignment.Center, AutomationId = "zxingDefaultOverlay_BottomTextLabel" };
            bottomText.SetBinding(Label.TextProperty, new Binding(nameof(BottomText), source: this));
            Children.Add(bottomText, 0, 2);

            var flash = new Button { Text = "Flash", HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, AutomationId = "zxingDefaultOverlay_FlashButton" };
            flash.SetBinding(IsVisibleProperty, new Binding(nameof(ShowFlashButton), source: this));
            flash.Clicked += (sender, e) => FlashButtonClicked?.Invoke(flash, e);
            Children.Add(flash, 0, 0);
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        /// <summary>
        /// The empty body registers nothing here, unlike the library's Init, which sets up the
        /// Android renderer for ZXingScannerView.
        /// </summary>
        public static void Init()
        {
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        /// <summary>
        /// Ignores every argument here, whereas the library passes the permission result on to
        /// finish the camera permission request.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }
}

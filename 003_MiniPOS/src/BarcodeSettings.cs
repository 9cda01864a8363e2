/*
 * Builds ZXing scanning options that favour thorough decoding over speed, turn off automatic
 * rotation and keep autofocus on. Recognition is limited to QR codes and the Code 128, Code 93,
 * Code 39, EAN-13 and EAN-8 linear formats.
 */
using System.Collections.Generic;
using ZXing;
using ZXing.Mobile;

namespace MiniPOS
{
    public class BarcodeSettings
    {
        public static MobileBarcodeScanningOptions GetOptions()
        {
            var options = new MobileBarcodeScanningOptions();
            options.TryHarder = true;
            options.AutoRotate = false;
            options.DisableAutofocus = false;

            // Only the formats added here are attempted, so a barcode in any other symbology will
            // not be read.
            options.PossibleFormats = new List<ZXing.BarcodeFormat>();
            options.PossibleFormats.Add(BarcodeFormat.QR_CODE);
            options.PossibleFormats.Add(BarcodeFormat.CODE_128);
            options.PossibleFormats.Add(BarcodeFormat.CODE_93);
            options.PossibleFormats.Add(BarcodeFormat.CODE_39);
            options.PossibleFormats.Add(BarcodeFormat.EAN_13);
            options.PossibleFormats.Add(BarcodeFormat.EAN_8);
            return options;
        }
    }
}
